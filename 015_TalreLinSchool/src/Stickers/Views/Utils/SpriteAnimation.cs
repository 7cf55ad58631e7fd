/*
 * Plays a frame animation by showing exactly one SpriteRenderer at a time, in list order, and it
 * also runs in edit mode. Each frame lasts duration divided by the number of sprites, e.g. 1
 * second over 4 sprites gives 0.25 seconds per frame. At the end a looping animation restarts. A
 * non-looping one stops on its last frame, or on frame 0 when the reset flag is set.
 */
using System.Linq;
using UnityEngine;


namespace TalreLin.School.Stickers.Views.Utils
{
	[ExecuteInEditMode]
	public class SpriteAnimation : MonoBehaviour
	{
		[SerializeField] private  System.Collections.Generic.List<SpriteRenderer> sprites;
		
		public float duration;
		private float durationLast;
		private float frameDuration;
		
		private float elapsed;
		[SerializeField] private int frame;
		[SerializeField] private bool resetFrameOnAnimationEnd = false;
		private int frameOld;
		private int frameCount;
		public bool loop;
		
		public bool play;
		private bool playLast;
		private bool PlayUp => play && !playLast;
		private bool PlayDown => !play && playLast;

		public int Frame
		{
			get { return frame; }
			set { frame = value; }
		}

		public void Start()
		{
			// An empty serialized list falls back to all child renderers.
			sprites = sprites.Count > 0 ? sprites : GetComponentsInChildren<SpriteRenderer>().ToList();
			sprites.ForEach(s => s.enabled = false);
			InitializeFrame();
			playLast = !play;
			durationLast = duration;
		}

		public void OnDisable()
		{
			// Re-enabling starts the current frame's timer from zero.
			elapsed = 0;
		}

		void InitializeFrame()
		{
			frame = 0;
			frameCount = sprites.Count;
			frameDuration = duration / frameCount;
		}

		public void Update()
		{
			if( duration != durationLast )
			{
				frameDuration = duration / frameCount;
			}
			
			if( sprites.Count != frameCount )
			{
				// A change in sprite count restarts at frame 0 with a newly computed frame time.
				InitializeFrame();
			}

			if( play )
			{
				elapsed += Time.deltaTime;

				// At most one frame advances per Update, and the leftover time carries over to the
				// next.
				if( elapsed >= frameDuration )
				{
					frame++;
					elapsed -= frameDuration;
					
					////////// END OF ANIMATION
					if (frame > frameCount - 1)
					{
						if (loop || resetFrameOnAnimationEnd)
							frame = 0;

						play = loop;
					}
				}

				int i = 0;
				foreach( var sprite in sprites )
				{
					sprite.enabled = frame == i;
					// On a frame change, the particle system under the new frame's sprite plays
					// and the others stop.
					if( frame != frameOld && sprite.GetComponentInChildren<ParticleSystem>() )
					{
						if( frame == i )
							sprite.GetComponentInChildren<ParticleSystem>().Play();
						else
							sprite.GetComponentInChildren<ParticleSystem>().Stop();
					}
					
					++i;
				}

				frameOld = frame;
			}
			else
			{
				frame = frame > frameCount - 1 ? frameCount - 1 : frame;

				int i = 0;
				foreach( var sprite in sprites )
				{
					sprite.enabled = frame == i;
					++i;
				}
			}
			
			// Keeps frame within the sprite range; a non-looping end without reset leaves frame at
			// frameCount, which this pulls back to the last frame.
			frame = frame > frameCount - 1 ? frameCount - 1 : frame;
			frame = frame < 0 ? 0 : frame;
		}
	}
}
