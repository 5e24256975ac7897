// Stand-in for Unity's Camera: keeps its values; converts screen points for an orthographic view.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float? _aspect;

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera cam in Object.FindObjectsOfType<Camera>())
				{
					if (cam.isActiveAndEnabled && cam.CompareTag("MainCamera")) return cam;
				}
				return null;
			}
		}

		public float orthographicSize { get; set; } = 5f;
		public Color backgroundColor { get; set; }

		public float aspect
		{
			get { return _aspect ?? (float)Screen.width / Screen.height; }
			set { _aspect = value; }
		}

		/// <summary>Screen pixels to world units: the screen's height spans twice orthographicSize around the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unitsPerPixel = 2f * orthographicSize / Screen.height;
			Vector3 cam = transform.position;
			return new Vector3(cam.x + (position.x - Screen.width * 0.5f) * unitsPerPixel,
				cam.y + (position.y - Screen.height * 0.5f) * unitsPerPixel, cam.z + position.z);
		}
	}
}
