// Stand-in for VoxelBusters' demo base class that the copied demo scripts derive from.
using UnityEngine;

namespace VoxelBusters.NativePlugins.Demo
{
	public class NPDisabledFeatureDemo : MonoBehaviour
	{
	}
}
