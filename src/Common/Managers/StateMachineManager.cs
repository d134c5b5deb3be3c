/*
 * Keeps one instance per state type, made on first request by its parameterless constructor;
 * callers set currentState.
 */
using System;
using System.Collections.Generic;

namespace Common.Managers {
	public class StateMachineManager : Manager {
		public object currentState;

		private Dictionary<Type, object> states = new();

		public object GetStateInstance(Type stateType) {
			if (!states.ContainsKey(stateType)) {
				states[stateType] = Activator.CreateInstance(stateType);
			}
			return states[stateType];
		}
	}
}
