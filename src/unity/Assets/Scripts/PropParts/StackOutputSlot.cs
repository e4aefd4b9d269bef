/*
 * Holds the amount and capacity that a machine's stack slot shows. Subclasses read them to build
 * their prompts.
 */
using UnityEngine;

public class StackOutputSlot : MachinePart
{
    public int amount;
    public int maxAmount;

    public void SetAmount(int a) {
        amount = a;
    }

    public void SetSlotMaxSize(int m) {
        maxAmount = m;
    }
}
