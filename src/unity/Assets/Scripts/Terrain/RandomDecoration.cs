/*
 * Activates one randomly chosen child and deactivates the rest; Range's upper bound is exclusive,
 * so every child can be chosen.
 */
using UnityEngine;

public class RandomDecoration : MonoBehaviour
{
    public void MakeRandomSelection()
    {
        int childCount = transform.childCount;
        int selection = UnityEngine.Random.Range(0, childCount);

        for( int i = 0; i < childCount; i ++ ) {
            transform.GetChild(i).gameObject.SetActive(i == selection);
        }
    }
}
