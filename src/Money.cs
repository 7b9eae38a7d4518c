using System;
using UnityEngine;

/// <summary>
/// The player's money on his card and in his wallet; a purchase is paid from the card first.
/// </summary>
public class Money : MonoBehaviour
{
    [Serializable]
    public class Account
    {
        public float val;
    }

    public Account cardmoney;

    public Account walletmoney;

    public event Action<int> OnAddMoney;

    public void Buy(Func<int> price, Action<bool> done)
    {
        int sum = price();
        if (cardmoney.val + walletmoney.val < sum)
        {
            Sing<ErrorHandler>.get.ShowError(8803, ErrorType.Negative, false);
            done(false);
            return;
        }
        float card = Mathf.Min(cardmoney.val, sum);
        cardmoney.val -= card;
        walletmoney.val -= sum - card;
        done(true);
    }

    public void AddMoney(int sum)
    {
        cardmoney.val += sum;
        OnAddMoney?.Invoke(sum);
    }
}
