// Stand-ins for asset-store scripts that the game uses by name only.
using UnityEngine;

namespace Uniblocks {
	public class PlayerMovement : MonoBehaviour { }
}

public class SmoothFollow2 : MonoBehaviour { }
