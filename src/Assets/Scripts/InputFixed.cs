/*
 * Keeps its own snapshot of which KeyCodes are held, so key-down edges can be read in any loop
 * that calls update once per step. update swaps the two arrays and refills current from
 * Input.GetKey. GetKeyDown reports a key that is held now but was not held at the previous update.
 */
using System.Linq;
using UnityEngine;

public static class InputFixed
{
    private static bool[] previous;
    private static bool[] current;
    private static int maxValue;

    static InputFixed()
    {
        var values = System.Enum.GetValues(typeof(KeyCode)).Cast<KeyCode>();

        // Arrays are sized by the largest KeyCode value, so any KeyCode casts straight to an
        // index.
        maxValue = values.Select(x=>(int)x).Max();
        previous = new bool[maxValue + 1];
        current = new bool[maxValue + 1];
    }

    public static void update()
    {
        var temp = current;
        current = previous;
        previous = temp;

        for (int i = 0; i <= maxValue; i++)
        {
            // Integers that are not KeyCode values are never written and stay false.
            if (System.Enum.IsDefined(typeof(KeyCode), i))
            {
                KeyCode key = (KeyCode)i;
                current[i] = Input.GetKey(key);
            }
        }
    }

    public static bool GetKeyDown(KeyCode key)
    {
        return current[(int)key] && !previous[(int)key];
    }

    public static bool GetMouseButtonDown(int button)
    {
        SUtil.ReleaseAssert(button <= 6, "This function assumes only 6 mouse buttons");
        // Button numbers are added to Mouse0, so button 1 reads KeyCode.Mouse1.
        return GetKeyDown(KeyCode.Mouse0 + button);
    }
}
