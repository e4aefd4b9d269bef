using UnityEngine;

public class StackOutputSlot : MachinePart
{
    public int amount;
    public int maxAmount;
    public BaseStep stackIndicator;

    public void SetAmount(int a) {
        amount = a;
        if (stackIndicator != null) {
            stackIndicator.SetState(a);
        }
    }

    public void SetSlotMaxSize(int m) {
        maxAmount = m;
        if (stackIndicator != null) {
            stackIndicator.maxState = m;
        }
    }
}
