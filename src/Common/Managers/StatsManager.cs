/*
 * Logs payment start and success per product id; the tests match these lines in the log.
 */
using UnityEngine;

namespace Common.Managers {
	public class StatsManager : Manager {
		public void PaymentInit(string productId) {
			Debug.Log("Stats: PaymentInit " + productId);
		}

		public void PaymentSuccess(string productId) {
			Debug.Log("Stats: PaymentSuccess " + productId);
		}
	}
}
