/*
 * Hit points start at 100; IsDead holds once hp reaches zero or below.
 */
using UnityEngine;

namespace Gameplay
{
	public class Health : MonoBehaviour
	{
		public float hp = 100f;

		public float maxHp = 100f;

		public bool IsDead()
		{
			return hp <= 0f;
		}
	}
}
