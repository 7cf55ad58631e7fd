using System;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

namespace TalreLin.School.Activities.Time_MiniGame.View.Photo
{
	/// <summary>
	/// Renders the attached Camera into an offscreen texture, returns it as a Texture2D, and can
	/// save a copy to disk.
	/// </summary>
	public class ScreenRecorder : MonoBehaviour {
		public bool saveCopyToDisk = true;
		public int captureWidth = 1920;
		public int captureHeight = 1080;
		public bool optimizeForManyScreenshots = true;
		public GameObject hideGameObject;

		public enum Format { RAW, JPG, PNG, PPM };
		public Format format = Format.PPM;
		public string folder;

		private Rect rect;
		private RenderTexture renderTexture;
		private Texture2D screenShot;
		private int counter;
		private bool captureScreenshot;
		private bool captureVideo;

		public int destX;
		public int destY;

		// Create a unique filename for a dump
		private string uniqueFilename(int width, int height)
		{
			// If folder not set, create 'screenshots' in application path
			if (folder == null || folder.Length == 0)
			{
				folder = Application.dataPath;
				if (Application.isEditor)
				{
					// if in editor, use project folder
					var stringPath = folder + "/..";
					// In the editor this resolves to the project root, beside the Assets folder.
					folder = Path.GetFullPath(stringPath);
				}
				folder += "/screenshots";
				
				// Count number of files of specified format in folder
				Directory.CreateDirectory(folder);
				string mask = string.Format("screen_{0}x{1}*.{2}", width, height, format.ToString().ToLower());
				counter = Directory.GetFiles(folder, mask, SearchOption.TopDirectoryOnly).Length;
			}

			// Use width, height, and counter for unique file name
			var filename = string.Format("{0}/screen_{1}x{2}_{3}.{4}", folder, width, height, counter, format.ToString().ToLower());

			// Up counter for next call
			++counter;

			// Return unique filename
			return filename;
		}

		public void CaptureScreenshotAsync() {
			captureScreenshot = true;
		}

		public Texture2D CaptureScreenShot() {
			// hide optional game object if set
			if (hideGameObject != null)
				hideGameObject.SetActive(false);

			// Optionally Allocate render texture, rect and Texture2D if not yet created
			if (renderTexture == null) {
				// Setup rect we're going to use, it's the size of the screenshot
				rect = new Rect(0, 0, captureWidth, captureHeight);

				// Allocate a renter texture and assign as target to camera
				renderTexture = new RenderTexture(captureWidth, captureHeight, 24);

				// Allocate a Texture2D for ReadPixels which we render into and return
				screenShot = new Texture2D(captureWidth, captureHeight, TextureFormat.RGB24, false);
				screenShot.wrapMode = TextureWrapMode.Clamp;
			}

			// Make renderTexture the camera target and render
			var camera = GetComponent<Camera>();
			camera.targetTexture = renderTexture;
			camera.Render();

			// Set current RenderTexture, and read pixels into screenShot and clear target again
			RenderTexture.active = renderTexture;
			// Reads from RenderTexture.active, so it must stay set until this line.
			screenShot.ReadPixels(rect, destX, destY);
			camera.targetTexture = null;
			RenderTexture.active = null;

			// optionally save captured screenshot to disk in the screenshots folder
			if (saveCopyToDisk)
			{
				var filename = uniqueFilename((int)rect.width, (int)rect.height);

				// Select output buffer according to selected format
				byte[] fileHeader = null;
				byte[] fileData = null;
				if (format == Format.RAW)
				{
					fileData = screenShot.GetRawTextureData();
				}
				else if (format == Format.PNG)
				{
					fileData = screenShot.EncodeToPNG();
				}
				else if (format == Format.JPG)
				{
					// PPM falls through to the else branch: a binary P6 header followed by the raw
					// RGB24 bytes.
					fileData = screenShot.EncodeToJPG();
				}
				else
				{
					var headerStr = string.Format("P6\n{0} {1}\n255\n", rect.width, rect.height);
					fileHeader = Encoding.ASCII.GetBytes(headerStr);
					fileData = screenShot.GetRawTextureData();
				}

				// Create new thread to save the image to file (only operation that can be done in background)
				new Thread(
					() =>
					{
						// Create file and write optional header with image bytes
						var f = File.Create(filename);
						if (fileHeader != null)
							f.Write(fileHeader, 0, fileHeader.Length);
						f.Write(fileData, 0, fileData.Length);
						f.Close();
						Debug.Log(string.Format("Wrote screenshot {0} of size {1}", filename, fileData.Length));
					}).Start();
			}

			// unhide optional game object if set
			if (hideGameObject != null)
				hideGameObject.SetActive(true);

			// Uploads the read pixels to the GPU so the returned texture shows them.
			screenShot.Apply();

			if (!optimizeForManyScreenshots)
			{
				// The returned Texture2D is kept and reused by later calls either way.
				Destroy(renderTexture);
				renderTexture = null;
			}

			// return screenshot
			return screenShot;
		}

		void Update() {
			// Check keyboard for key down reported
			captureScreenshot |= Input.GetKeyDown("k");
			// Holding V captures a frame every frame, saving a file each time when saveCopyToDisk
			// is set.
			captureVideo = Input.GetKey("v");
			// Check captureScreenshot and clear
			if (captureScreenshot || captureVideo) {
				captureScreenshot = false;
				CaptureScreenShot();
			}
		}
	}
}
