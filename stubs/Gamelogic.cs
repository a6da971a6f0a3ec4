// Stand-in for Gamelogic.Extensions.StateMachine<TLabel>, an asset-store library: states with
// start, update and stop handlers keyed by label.
using System;
using System.Collections.Generic;

namespace Gamelogic.Extensions
{
    public class StateMachine<TLabel>
    {
        private readonly Dictionary<TLabel, (Action onStart, Action onUpdate, Action onStop)> states = new Dictionary<TLabel, (Action, Action, Action)>();
        private TLabel current;
        private bool hasState;

        public void AddState(TLabel label, Action onStart = null, Action onUpdate = null, Action onStop = null) => states[label] = (onStart, onUpdate, onStop);

        /// <summary>Setting it stops the old state and starts the new one, even when they are the same.</summary>
        public TLabel CurrentState
        {
            get => current;
            set
            {
                if (hasState) states[current].onStop?.Invoke();
                current = value;
                hasState = true;
                states[current].onStart?.Invoke();
            }
        }

        public void Update()
        {
            if (hasState) states[current].onUpdate?.Invoke();
        }
    }
}
