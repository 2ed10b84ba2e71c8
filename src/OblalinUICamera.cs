/*
 * Watches the screen size for the UI camera. On non-desktop screens wider than 1280 pixels, Start
 * caps the width to 1280 while keeping the aspect ratio, then calls updateGame; Update calls it
 * again when the width changes. updateGame logs the resolution and checks the aspect ratio against
 * the same bands as the game cameras.
 */
using UnityEngine;
public class
	OblalinUICamera : MonoBehaviour {
	
	private float lastScreenWidth;
	
	void Start () {
		lastScreenWidth = Screen.width;
		Camera mainCamera = GetComponent<Camera>();
		
		double aspectRatio = (double)Screen.width / (double)Screen.height;
		if(Screen.width > 1280 && !Utils.isDesktop())
		{
			int desiredWidth = 1280;
			double desiredHeight = desiredWidth / aspectRatio;
			try
			{
				// Any exception from the resolution change is caught and ignored.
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
			
			if(aspectRatio < 1.34f && aspectRatio >1.32f)
			{

			}
			else if(aspectRatio < 1.55f && aspectRatio >1.48f)
			{

				
			}
			else if(aspectRatio > 1.65f && aspectRatio < 1.68f) // 800x480 ; S3 Mini, Nexus 4, ...
			{

				
			}
	
			
	}

	void Update () {
				// Screen.width changed
				if (lastScreenWidth != Screen.width)
				{
						lastScreenWidth = Screen.width;
						Utils.trace("Game UI resized");
						updateGame();
						
				}
	}
}
