/*
 * Fits a perspective camera to the device's aspect ratio through its field of view. Start stores
 * the starting field of view and position, caps the resolution on non-desktop screens wider than
 * 1280 pixels and calls updateGame, which Update runs again whenever the screen width changes.
 */
using UnityEngine;

public class Oblalin3DCamera : MonoBehaviour {
	
	private float lastScreenWidth;
	private float defaultFieldOfView;
	private Vector3 defaultCameraPos;
	
	void Start () {
		lastScreenWidth = Screen.width;
		
		Camera mainCamera = GetComponent<Camera>();
		defaultFieldOfView = mainCamera.fieldOfView;
		defaultCameraPos = mainCamera.transform.position;
		
		double aspectRatio = (double)Screen.width / (double)Screen.height;
		if(Screen.width > 1280 && !Utils.isDesktop())
		{
			int desiredWidth = 1280;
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
		Camera mainCamera = GetComponent<Camera>();
		Debug.Log("Res " + Camera.main.pixelWidth + "x" + Camera.main.pixelHeight + " aspect " + Camera.main.aspect);
		double aspectRatio = (double)Screen.width / (double)Screen.height;
		
		// Bands: about 1.333 (1024x768) narrows the view to 21 degrees and about 1.5 (960x640) to
		// 18. About 1.667 keeps the default view but shifts the camera 0.3 along x. Anything else
		// restores both defaults.
		if(aspectRatio < 1.34f && aspectRatio >1.32f)
		{
			Debug.Log("ASPECT 1.333.. (iPad)");
			mainCamera.fieldOfView = 21f;
			mainCamera.transform.position = defaultCameraPos;
		}
		else if(aspectRatio < 1.55f && aspectRatio >1.48f)
		{
			Debug.Log("ASPECT 1.5 (iPhone 4)");
			mainCamera.fieldOfView = 18f;
			mainCamera.transform.position = defaultCameraPos;
		}
		else if(aspectRatio > 1.65f && aspectRatio < 1.68f) // 800x480 ; S3 Mini, Nexus 4, ...
		{
			Debug.Log("ASPECT 1.666..67 (S3 Mini, Nexus 4, ..)");
			mainCamera.fieldOfView = defaultFieldOfView;
			mainCamera.transform.position = new Vector3(defaultCameraPos.x + 0.3f, defaultCameraPos.y, defaultCameraPos.z);
		}
		else 
		{
			mainCamera.fieldOfView = defaultFieldOfView;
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
