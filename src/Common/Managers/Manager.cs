/*
 * Awake records each manager in one static list and Start calls Init. Get<T> returns the most
 * recently added manager of type T, or null if there is none.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Common.Managers {
	public class Manager : MonoBehaviour {
		private static List<Manager> managers = new();

		protected virtual void Awake() {
			managers.Add(this);
		}

		protected virtual void Start() {
			Init();
		}

		public virtual void Init() {
		}

		public static T Get<T>() where T : Manager {
			return managers.OfType<T>().LastOrDefault();
		}
	}
}
