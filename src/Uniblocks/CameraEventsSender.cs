/*
 * GetHoverAction returns the component of type T on this same object, or null when there is none.
 */
using UnityEngine;

namespace Uniblocks
{
	public class CameraEventsSender : MonoBehaviour
	{
		public T GetHoverAction<T>()
		{
			return GetComponent<T>();
		}
	}
}
