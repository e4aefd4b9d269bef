/*
 * Maps the numeric step state onto paired indicators. Each indicator whose index is at most the
 * state is switched on, and the rest are switched off; with state 2, indices 0 to 2 are on and
 * index 3 is off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseStepIndicator : BaseStep
{
    [Serializable]
    public class IntBaseIndicatorPair
    {
        public int index;
        public BaseIndicator indicator;
    }

    public List<IntBaseIndicatorPair> indicators = new List<IntBaseIndicatorPair>();

    protected override void UpdateSetStates()
    {
        foreach (var pair in indicators) {
            pair.indicator.SetState(pair.index <= state, false);
        }
    }
}
