/*
 * A profile session manager whose sessions come from an injected factory. Each Session starts,
 * reloads or quits its play session by running a command from Settings, between an optional
 * transitioner intro and outro. All three log any exception and rethrow it. Reload and Quit need a
 * play session that Start created.
 */
using TalreLin.Commands;
using System;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using TalreLin.Transitions;
using Zenject;
using UnityEngine;

namespace TalreLin.AccountServices.Profiles
{
    public abstract class ProfileSessionCommand : CommandScriptableObject
    {
    }
    
    public class ProfileSessionCommandManager : ProfileSessionManager
    {
        readonly IFactory<IProfile, IProfileSession> factory;
        
        public ProfileSessionCommandManager(
            IProfileManager profileManager,
            IFactory<IProfile, IProfileSession> factory) : base(profileManager)
        {
            // The factory is stored before the loop below. The loop copies the keys into a list so
            // that the map can be written while it is walked.
            this.factory = factory;
            // The base made the sessions of the profiles already there before the factory was set.
            foreach (var profile in new System.Collections.Generic.List<IProfile>(map.Keys)) map[profile] = factory.Create(profile);
        }

        /// <summary>
        /// Returns null while the factory is still unassigned, which is the case for calls made
        /// during the base constructor. The derived constructor then fills those entries.
        /// </summary>
        protected override IProfileSession CreateProfileContext(IProfile profile)
        {
            return factory?.Create(profile);
        }

        public class Session : ProfileSession
        {
            readonly ITransitioner transitioner;
            readonly Settings settings;
            
            public Session(
                IProfile profile,
                Settings settings,
                ITransitioner transitioner) : base(profile)
            {
                this.transitioner = transitioner;
                this.settings = settings;
            }
            
            /// <summary>
            /// The new play session is assigned before the start command runs. If that command or
            /// the outro throws, PlaySession stays set, but the exception still reaches the caller.
            /// </summary>
            public override async UniTask<IProfilePlaySession> Start()
            {
                try {
                    if (settings.transitionEnabled) {
                        await transitioner.Intro();
                    }

                    PlaySession = new ProfilePlaySession(Profile);
                    await settings.start.Execute();
                    
                    if (settings.transitionEnabled) {
                        await transitioner.Outro();
                    }
                } catch (Exception e) {
                    Debug.LogException(e);
                    throw;
                }
                return PlaySession;
            }

            /// <summary>
            /// Replaces the current play session with a new one for the same profile before the
            /// reload command runs. The old instance is not paused here.
            /// </summary>
            public override async UniTask<IProfilePlaySession> Reload()
            {
                if (PlaySession == null) throw new InvalidOperationException($"no play session for profile {Profile}");

                try {
                    if (settings.transitionEnabled) {
                        await transitioner.Intro();
                    }
                    
                    PlaySession = new ProfilePlaySession(Profile);
                    await settings.reload.Execute();
                    
                    if (settings.transitionEnabled) {
                        await transitioner.Outro();
                    }
                    
                    return PlaySession;
                } catch (Exception e) {
                    Debug.LogException(e);
                    throw;
                }
            }

            /// <summary>
            /// The session is paused and PlaySession is cleared before any awaited step. A failure
            /// in the transitions or the quit command therefore still leaves the profile with no
            /// play session. The paused session is what the method returns.
            /// </summary>
            public override async UniTask<IProfilePlaySession> Quit()
            {
                if (PlaySession == null) throw new InvalidOperationException($"no play session for profile {Profile}");

                try
                {
                    PlaySession.Pause();
                    var playSession = PlaySession;
                    PlaySession = null;
                    
                    if (settings.transitionEnabled) {
                        await transitioner.Intro();
                    }
                    
                    await settings.quit.Execute();
                    
                    if (settings.transitionEnabled) {
                        await transitioner.Outro();
                    }
                    
                    return playSession;
                } catch (Exception e) {
                    Debug.LogException(e);
                    throw;
                }
            }

            /// <summary>
            /// The tearDown command is optional and runs before the base teardown.
            /// </summary>
            public override async UniTask<IProfilePlaySession> TearDown()
            {
                if (settings.tearDown != null) await settings.tearDown.Execute();
                return await base.TearDown();
            }
            
            /// <summary>
            /// When transitionEnabled is false, the commands run without calls to the
            /// transitioner's Intro and Outro.
            /// </summary>
            [Serializable]
            public class Settings
            {
                public ICommand start; 
                public ICommand reload; 
                public ICommand quit;
                public ICommand tearDown;
                public bool transitionEnabled = true;
            }
        }
    }
}
