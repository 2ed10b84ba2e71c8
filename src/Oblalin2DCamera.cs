/*
 * Fits an orthographic camera to the device's aspect ratio. Start stores the camera's starting
 * size and position, caps the resolution on non-desktop screens wider than 1280 pixels and calls
 * updateGame, which Update runs again whenever the screen width changes.
 */
using UnityEngine;
public class Oblalin2DCamera : MonoBehaviour {

	private float lastScreenWidth;
	private float defaultCameraSize;
	private Vector3 defaultCameraPos;

	void Start () {
		// Seeds the width that Update compares against, so the first frame does not count as a
		// resize.
		lastScreenWidth = Screen.width;
		Camera mainCamera = GetComponent<Camera>();
		// Captured before updateGame runs, so the fallback branches can restore the size and
		// position set in the scene.
		defaultCameraSize = mainCamera.orthographicSize;	
		defaultCameraPos = mainCamera.transform.position;
		
		double aspectRatio = (double)Screen.width / (double)Screen.height;
		if(Screen.width > 1280 && !Utils.isDesktop())
		{
			int desiredWidth = 1280;
			// Keeps the aspect ratio: 2560x1440 gives 1280 / 1.777… = 720.
			double desiredHeight = desiredWidth / aspectRatio;
			try
			{
				Screen.SetResolution(desiredWidth, (int)desiredHeight, true);
			}catch(System.Exception)
			{
			}
		}
		
		updateGame();
	}

	public void updateGame()
	{
			Debug.Log("Res " + Camera.main.pixelWidth + "x" + Camera.main.pixelHeight + " aspect " + Camera.main.aspect);
			
			Camera mainCamera = GetComponent<Camera>();
			
			double aspectRatio = (double)Screen.width / (double)Screen.height;

			// A ratio near 1.333 (1024x768) or 1.5 (960x640) sets size 16.8 and a fixed position;
			// the other cases restore the stored defaults.
			if(aspectRatio < 1.34f && aspectRatio >1.32f)
			{
				Debug.Log("ASPECT 1.333.. (iPad)");
				mainCamera.orthographicSize = 16.8f;
				mainCamera.transform.position = new Vector3(13.5f, 31.3f, 11.5f);
			}
			else if(mainCamera.aspect > 1.48f && aspectRatio < 1.55f)//ipad 1/2, Iphone 4 (1.5)
			{
				Debug.Log("ASPECT 1.5 (iPhone 4)");
				mainCamera.orthographicSize = 16.8f;
				mainCamera.transform.position = new Vector3(13.5f, 31.3f, 11.5f);
			}
			else if(aspectRatio > 1.65f && aspectRatio < 1.68f) // 800x480 ; S3 Mini, Nexus 4, ...
			{
				Debug.Log("ASPECT 1.666..67 (S3 Mini, Nexus 4, ..)");
				
				mainCamera.orthographicSize = defaultCameraSize;
				mainCamera.transform.position = defaultCameraPos;
			}
			else 
			{
				mainCamera.orthographicSize = defaultCameraSize;
				mainCamera.transform.position = defaultCameraPos;	
			}
	}

	void Update () {

		// Screen.width changed
		if (lastScreenWidth != Screen.width)
		{
			lastScreenWidth = Screen.width;
			Utils.trace("Game resized");
			updateGame();
			
		}

	}
}
