/*
 * Supplies AbstractIAPManager's product list: productsList when it is set, else a consumable
 * "coins" and a non-consumable "noads". AddProductsToIAP appends to that same list and
 * re-initializes purchasing; an added product without TYPE gets Consumable.
 */
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace Common.Managers {
	public class IAPProductInfo {
		public string ID;
		public ProductType TYPE;
	}

	public class IAPManager : AbstractIAPManager {
		protected override List<IAPProductInfo> ConstructIAPProducts() {
			return productsList ?? new() {
				new() { ID = "coins", TYPE = ProductType.Consumable },
				new() { ID = "noads", TYPE = ProductType.NonConsumable }
			};
		}

		public override void AddProductsToIAP(List<IAPProductInfo> toAdd) {
			productsList = ConstructIAPProducts();
			productsList.AddRange(toAdd);
			ReInitializePurchasing();
		}
	}
}
