/*
 * Holds only a SimpleRepeatButton reference, which LayOutScene sets on the head.
 */
using UnityEngine;

namespace GameUI
{
	public class MouseLookController : MonoBehaviour
	{
		public SimpleRepeatButton cameraButton;
	}
}
