/// <summary>
/// A seller of Ibay: the sentence of his name, his rating and the listings he has sold.
/// </summary>
public class Seller
{
    public int nameCode;

    public float rating;

    public int sells;

    public Seller(int nameCode, float rating)
    {
        this.nameCode = nameCode;
        this.rating = rating;
    }
}
