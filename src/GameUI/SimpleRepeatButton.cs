/*
 * A held flag that callers set and the follow camera reads.
 */
using UnityEngine;

namespace GameUI
{
	public class SimpleRepeatButton : MonoBehaviour
	{
		public bool pressed;
	}
}
