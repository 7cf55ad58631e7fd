/*
 * Moves each chasing platform up behind the camera and keeps it close to the camera's bottom edge.
 * Without phases, it moves by the platform's own velocity every frame and snaps back when it falls
 * more than 6 units below that edge. With phases, the highest player number picks a phase that
 * sets speed, start offset, catch-up limit and recovery jump. OnReset puts platforms back at local
 * y -7 and clears the phase, and pause and resume turn Update off and on.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.Systems.api;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems
{
	public class ChasePlatformMoveSystem : EntitySystem, IResetable, IResumable
	{
		/// <summary>
		/// Holds the last distance measured in phased mode; nothing in this class reads it.
		/// </summary>
		public float distanceDebug = 0f;
		
		[Enject(true)] private EntityModel<ChasingPlatform> chasingPlatforms;
		[Enject(true)] private EntityModel<Player> players;
		
		[SerializeField] private bool phased;
		[SerializeField] private List<ChasePlatformPhase> phases;
		
		
		/// <summary>
		/// Shared by all platforms: the first platform to see a new phase gets the start offset,
		/// and later ones in the same frame do not.
		/// </summary>
		private ChasePlatformPhase currentPhase;
		private Vector3 scale, position;
		
		public void Update()
		{
			foreach (ChasingPlatform chasingPlatform in chasingPlatforms)
			{
				if (!phased)
				{
					// Flips the platform vertically while its velocity points down; the
					// translation below is per frame, not scaled by frame time.
					scale.Set(1f, chasingPlatform.velocity.y < 0 ? -1 : 1, 1f);
					chasingPlatform.transform.localScale = scale;
					
					position.Set(chasingPlatform.velocity.x, chasingPlatform.velocity.y, chasingPlatform.velocity.z);
					chasingPlatform.transform.Translate(position);	
					
					// Distance below the camera's bottom edge. Example: camera y 10, size 5,
					// platform y -2 gives 5 - (-2) = 7 > 6, so it snaps to y 2, three units below
					// the edge.
					if (Camera.main.transform.position.y - Camera.main.orthographicSize - chasingPlatform.transform.position.y > 6f)
					{
						position = chasingPlatform.transform.position;
						position.y = Camera.main.transform.position.y - Camera.main.orthographicSize - 3f;
						chasingPlatform.transform.position = position;
					}
				}
				else
				{
				    var nextPhase = GetCurrentPhase();
				    // A startCameraOffset of -1 means no reposition, and currentPhase then stays
				    // unchanged, so this test repeats every frame.
				    if (nextPhase != currentPhase && nextPhase.startCameraOffset != -1)
				    {
				    	currentPhase = nextPhase;
				    	
				    	position.x = 0f;
				    	position.y = Camera.main.transform.position.y - Camera.main.orthographicSize - nextPhase.startCameraOffset;
				    	position = chasingPlatform.transform.InverseTransformVector(position);
				    	position.z = chasingPlatform.transform.localPosition.z;
				    	chasingPlatform.transform.localPosition = position;
				    }
				    
					float distance = Camera.main.transform.position.y - Camera.main.orthographicSize - chasingPlatform.transform.position.y;
					distanceDebug = distance;
					
				    // A limit of 0 means the platform always moves; otherwise it moves only while
				    // it lags more than the limit below the edge. The flip still follows the
				    // platform's velocity, not the phase velocity.
				    if (nextPhase.distanceLimit != 0)
				    {
				    	if (distance > nextPhase.distanceLimit)
				    	{
				    		scale.Set(1f, chasingPlatform.velocity.y < 0 ? -1 : 1, 1f);
							chasingPlatform.transform.localScale = scale;

				    		position.Set(0f, nextPhase.velocity, 0f);
						    chasingPlatform.transform.Translate(position);
				    	}
				    }
				    else
				    {
				    	scale.Set(1f, chasingPlatform.velocity.y < 0 ? -1 : 1, 1f);
						chasingPlatform.transform.localScale = scale;

						position.Set(0f, nextPhase.velocity, 0f);
					    chasingPlatform.transform.Translate(position);
				    }
				    
				    // Uses the distance measured before this frame's move.
				    if (nextPhase.recoveryDistanceThreshold > 0 && distance > nextPhase.recoveryDistanceThreshold)
				    {
				    	position = chasingPlatform.transform.position;
						position.y = Camera.main.transform.position.y - Camera.main.orthographicSize - nextPhase.recoveryDistance;
						position.z = chasingPlatform.transform.position.z;
						chasingPlatform.transform.position = position;
				    }
				}
			}
		}

		/// <summary>
		/// Returns the first phase whose threshold is above the highest player number, else the
		/// last phase; with no players that number is int.MinValue, so the first phase wins. Needs
		/// at least one phase.
		/// </summary>
		private ChasePlatformPhase GetCurrentPhase()
		{
			int maxPlayerNumber = GetMaxPlayerNumber();
			
			foreach (var phase in phases)
			{
				if (maxPlayerNumber < phase.nextPhaseThreshold)
				{
					return phase;
				}
			}
			
			return phases[phases.Count - 1];
		}
		
		private void ResetChasingPlatform(ChasingPlatform chasingPlatform)
		{
			// Cleared so the next Update sees a new phase and applies its start offset again.
			currentPhase = null;
			
			var pos = chasingPlatform.transform.localPosition;
			chasingPlatform.transform.localPosition = new Vector3(pos.x, -7f, pos.z);
			
			// Stop then Play restarts emission on every child particle system.
			var particleSystems = chasingPlatform.GetComponentsInChildren<ParticleSystem>().ToList();
			particleSystems.ForEach(ps => ps.Stop());
			particleSystems.ForEach(ps => ps.Play());
		}

		public void OnReset()
		{
			chasingPlatforms.ForEach(cp => ResetChasingPlatform(cp));
		}

		public void OnPause()
		{
			enabled = false;
		}

		public void OnResume()
		{
			enabled = true;
		}

		private int GetMaxPlayerNumber()
		{
			int max = int.MinValue;
			
			foreach (Player player in players)
			{
				if (player.number > max)
				{
					max = player.number;
				}
			}

			return max;
		}
		
		[Serializable]
		public class ChasePlatformPhase
		{
			public int		nextPhaseThreshold;
			public float	velocity;
			public float	distanceLimit;
			public bool		velocityOnce;

			public float	recoveryDistanceThreshold;
			public float	recoveryDistance;

			public float	startCameraOffset = -1;
		}
	}
}
