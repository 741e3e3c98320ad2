/*
 * Runs named particle effects from templates, keeping a pool of reusable effect copies per effect
 * name and named groups of live instances. The constructor registers the component as the
 * IMintParticles service and in Instance.Manager, throwing if that slot is already taken.
 * Main-thread calls take an instance from its pool or deep-copy the template, then add it to a
 * group. Update and Clear only queue commands, which a background thread drains, while Draw
 * renders a group under that group's list lock. Finished instances go back to their pool until the
 * pool is full again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using ProjectMercury;
using ProjectMercury.Renderers;
using System.Threading;
using Aldanex.Particles;

namespace Aldanex.Components
{
    /// <summary>
    /// One effect copy plus its state: it is either in a group's list while live or waiting in a
    /// pool.
    /// </summary>
    public class particleEffectInstance
    {
        public string effectName;        
        public ParticleEffect effect;
        /// <summary>
        /// Milliseconds during which updateGroup keeps re-triggering the effect; it falls by the
        /// elapsed milliseconds each update.
        /// </summary>
        public int lifeLeft;
        public Vector2 position;
        /// <summary>
        /// Set by updateGroup once lifeLeft has run out and no particles are left; createEffect
        /// clears it when the instance is reused.
        /// </summary>
        public bool dead;
    }

    public class MintParticleComponent : DrawableGameComponent, IMintParticles
    {
        /// <summary>
        /// poolSize is the target count, while instances holds only the copies not in use, so it
        /// can be shorter than poolSize.
        /// </summary>
        class particlePool
        {
            public particlePool(int _poolsize)
            {
                instances = new List<particleEffectInstance>();
                poolSize = _poolsize;
            }

            public List<particleEffectInstance> instances;
            public int poolSize;
        }

        /// <summary>
        /// A queued request for the worker thread; gameTime is only needed by update commands, and
        /// clear commands pass null.
        /// </summary>
        class command
        {
            public command(string _group, qCommand _cmd, GameTime _gameTime)
            {
                group = _group;
                gameTime = _gameTime;
                cmd = _cmd;                
            }
            public qCommand cmd;
            public string group;
            public GameTime gameTime;            
        }

        enum qCommand { update, clear, remove }
        /// <summary>
        /// Shared between callers and the worker thread, so every change to it happens under a lock
        /// on the list itself.
        /// </summary>
        List<command> updateQ;
        Thread updateThread;
        bool threadRunning = false;

        Dictionary<string, ParticleEffect> templates;
        Renderer pRenderer;

        /// <summary>
        /// Group name to live instances: a lock on the dictionary guards adding groups, and a lock
        /// on each list guards its contents.
        /// </summary>
        Dictionary<string, List<particleEffectInstance>> instances;
        /// <summary>
        /// Effect name to pool: a lock on this dictionary guards both the dictionary and every pool
        /// list inside it.
        /// </summary>
        Dictionary<string, particlePool> pools;

        public MintParticleComponent(Game game) :base(game)
        {
            game.Services.AddService(typeof(IMintParticles), this);

            if (Instance.Manager != null)
            {
                throw new InvalidOperationException("Cannot create audiomanager twice!");
            }
            Instance.Manager = this;

            templates = new Dictionary<string, ParticleEffect>();
            instances = new Dictionary<string, List<particleEffectInstance>>();
            pools = new Dictionary<string, particlePool>();

            updateQ = new List<command>();
            updateThread = new Thread(tUpdate);
            // A background thread does not keep the process alive once the game exits.
            updateThread.IsBackground = true;
        }

        public override void Initialize()
        {                        
            base.Initialize();

            threadRunning = true;
            // The thread starts only here, so commands queued earlier wait in updateQ until it is
            // running.
            updateThread.Start();            
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            // The renderer gets its graphics device from the game's service, so that service must
            // already be registered before LoadContent.
            pRenderer = new SpriteBatchRenderer { GraphicsDeviceService = (IGraphicsDeviceService)Game.Services.GetService(typeof(IGraphicsDeviceService)) };
            pRenderer.LoadContent(Game.Content);

            ParticleEffect effect = Game.Content.Load<ParticleEffect>(@"Shared\Particles\blockExplodeGravity");
            effect.LoadContent(Game.Content);
            effect.Initialise();
            // Only the "explode" template is registered, so createEffect rejects every other
            // effect name until more templates are added.
            templates["explode"] = effect;
        }

        /// <summary>
        /// Resizes or creates the pool for an effect. Example: with a pool of 3, asking for 5 adds
        /// 2 deep copies, and asking for 1 removes up to 2 from the front. An unknown effect or a
        /// negative size is ignored without error.
        /// </summary>
        public void initPool(string effect, int poolSize)
        {
            if (!templates.ContainsKey(effect))
            {
                //set some _the effect doesn;t exist, gotta knew what it is!
                return;
            }

            if (poolSize < 0)
            {
                //set some pool size needs to be 0 or greater
                return;
            }

            // The worker hands instances back to the pool under this lock.
            lock (pools)
            {
                if (pools.ContainsKey(effect))
                {
                    // already there? nothing to do!
                    if (pools[effect].poolSize == poolSize)
                        return;

                    //too few? add some new ones!
                    if (pools[effect].poolSize < poolSize)
                    {
                        // poolSize is only updated after the loop, so the bound stays fixed while
                        // the loop runs.
                        for (int i = 0; i < (poolSize - pools[effect].poolSize); i++)
                        {
                            particleEffectInstance newInstance = new particleEffectInstance { effect = templates[effect].DeepCopy(), lifeLeft = 0, effectName = effect, position = Vector2.Zero };
                            newInstance.effect.Initialise();
                            pools[effect].instances.Add(newInstance);
                        }
                    }
                    else //too many? remove 'em!
                    {
                        // The Count check stops the loop early when copies are out in groups and
                        // the list holds fewer than the surplus.
                        for (int i = 0; i < (pools[effect].poolSize - poolSize) && pools[effect].instances.Count > 0; i++)
                        {
                            pools[effect].instances.Remove(pools[effect].instances[0]);
                        }
                    }

                    // The new target is recorded even when the list holds fewer copies;
                    // updateGroup then refills the pool up to it as instances die.
                    pools[effect].poolSize = poolSize;
                }
                else //make a new one!
                {
                    pools[effect] = new particlePool(poolSize);
                    for (int i = 0; i < poolSize; i++)
                    {
                        // These copies are not initialised here; createEffect calls Initialise
                        // whenever it hands one out.
                        particleEffectInstance newInstance = new particleEffectInstance { effect = templates[effect].DeepCopy(), lifeLeft = 0, effectName = effect, position = Vector2.Zero };
                        pools[effect].instances.Add(newInstance);
                    }
                }
            }
        }

        public void fireEffect(string effect, Vector2 _position, int life)
        {
            // Effects fired without a group go into the "global" group, which Update, Clear and
            // Draw must be called with.
            fireEffect(effect, _position, life, "global");
        }

        /// <summary>
        /// Groups are created on first use, under a lock on the dictionary, because the worker
        /// looks groups up in it. New groups should only be added from the main thread.
        /// </summary>
        public void fireEffect(string effect, Vector2 _position, int life, string group)
        {
            // createEffect throws for an unknown effect or a negative life before any group is
            // created.
            particleEffectInstance newEffect = createEffect(effect, _position, life);

            if (!instances.ContainsKey(group))
            {
                lock (instances)
                {
                    instances[group] = new List<particleEffectInstance>();
                }
            }

            lock (instances[group])
            {
                instances[group].Add(newEffect);
            }
        }

        /// <summary>
        /// Puts an instance made earlier by createEffect into a group; a null instance is ignored.
        /// </summary>
        public void addInstance(particleEffectInstance nInst, string group)
        {
            if(nInst == null)
                return;

            if (!instances.ContainsKey(group))
            {
                lock (instances)
                {
                    instances[group] = new List<particleEffectInstance>();
                }
            }

            lock (instances[group])
            {
                instances[group].Add(nInst);
            }
        }
        /// <summary>
        /// Takes the first copy from the effect's pool if one is waiting, otherwise deep-copies the
        /// template. The result is initialised but belongs to no group until fireEffect or
        /// addInstance adds it.
        /// </summary>
        public particleEffectInstance createEffect(string effect, Vector2 _position, int life)
        {
            if (!templates.ContainsKey(effect))
            {
                throw new InvalidOperationException("There is no particle effect name: " + effect);
            }                        

            if (life < 0)
            {
                throw new InvalidOperationException("Cannot have a negative lifetime");
            }

            // if we have one already in our pool, use it, otherwise create a new one! The pool is
            // locked as the worker locks it when it hands instances back.
            particleEffectInstance instance = null;
            lock (pools)
            {
                if (pools.ContainsKey(effect) && pools[effect].instances.Count > 0)
                {
                    instance = pools[effect].instances[0];
                    pools[effect].instances.RemoveAt(0);
                    // A recycled instance died earlier, so it comes back to life here.
                    instance.dead = false;
                    instance.lifeLeft = life;
                    instance.position = _position;
                }
                else
                {
                    // Without a pool, or with an empty one, every call makes a fresh deep copy.
                    instance = new particleEffectInstance { effect = templates[effect].DeepCopy(), lifeLeft = life, effectName = effect, position = _position};
                }
            }
            
            // Initialise runs outside the pool lock on both paths, so recycled copies are reset as
            // well.
            instance.effect.Initialise();

            return instance;
        }

        /// <summary>
        /// Unknown groups are ignored. The clear itself runs later on the worker thread, so the
        /// list may still hold instances right after this returns. Cleared instances are not put
        /// back into any pool.
        /// </summary>
        public void Clear(string group)
        {
            if (!instances.ContainsKey(group))
            {
                return;
            }

            addCommand(new command(group, qCommand.clear, null));
            
            if(threadRunning == false)
                tUpdate();

            
        }

        /// <summary>
        /// Only queues the step. The GameTime object is stored in the command and read later by the
        /// worker thread.
        /// </summary>
        public void Update(GameTime gameTime, string group)
        {
            if (!instances.ContainsKey(group))
            {
                return;
            }
            addCommand(new command(group, qCommand.update, gameTime));

            if (threadRunning == false)
                tUpdate();
        }

        private void addCommand(command nCommand)
        {
            //add to the update q for the thread (so the main thread isn't hung up)
            lock (updateQ)
            {
                updateQ.Add(nCommand);
            }
        }
        
        /// <summary>
        /// Worker loop: when the queue is empty it sleeps 10 ms and checks again. Otherwise it
        /// copies the queue and clears it under the lock, then runs the copied commands without
        /// holding that lock, so callers can keep queuing while the commands run.
        /// </summary>
        private void tUpdate()
        {
            while (threadRunning)
            {
                if (updateQ.Count == 0)
                {
                    Thread.Sleep(10);
                    continue;
                }

                List<command> currentCommands;

                //grab what's in the q, then clear it out
                lock (updateQ)
                {
                    currentCommands = new List<command>(updateQ);
                    updateQ.Clear();
                }

                foreach (command cmd in currentCommands)
                {
                    // Holds the dictionary's lock, so a new group isn't added while this looks up.
                    lock (instances)
                    {
                        // The dictionary lock is held during each command, so a group cannot be
                        // added while updateGroup or clearGroup looks one up.
                        switch (cmd.cmd)
                        {
                            case qCommand.update:
                                updateGroup(cmd.group, cmd.gameTime);
                                break;

                            case qCommand.clear:
                                clearGroup(cmd.group);
                                break;
                        }
                    }

                }
            }
        }

        protected void clearGroup(string group)
        {
            lock (instances[group])
            {
                instances[group].Clear();
            }
        }

        /// <summary>
        /// For each instance: while lifeLeft is above zero, it triggers and subtracts the elapsed
        /// time. Example: life 500 with 16 ms frames triggers on 32 updates, leaving -12. After
        /// that the instance is marked dead once its active particle count is zero. Dead instances
        /// are removed in the same pass.
        /// </summary>
        protected void updateGroup(string group, GameTime gameTime)
        {
            float delta;
            List<particleEffectInstance> removeMe;
            
            lock (instances[group])
            {
                removeMe = new List<particleEffectInstance>();

                // delta time as a standard!
                delta = ((float)gameTime.ElapsedGameTime.Milliseconds/1000);
            
                foreach (particleEffectInstance instance in instances[group])
                {
                    //if still in life, retrigger the effect! this will update the 'distribution' portion of the effect!
                    if (instance.lifeLeft > 0)
                    {
                        instance.effect.Trigger(instance.position);
                        instance.lifeLeft -= gameTime.ElapsedGameTime.Milliseconds;
                    }
                    else if (instance.effect.ActiveParticlesCount == 0) //otherwise, once no particles are left, it is done
                    {
                        instance.dead = true;
                    }

                    // Update runs on every pass, even after the trigger stops, so existing
                    // particles keep moving and can expire.
                    instance.effect.Update(delta);


                    if (instance.dead)
                    {
                        removeMe.Add(instance);
                    }
                }

                // Removal happens after the loop because a list cannot be changed while foreach is
                // enumerating it.
                foreach (particleEffectInstance instance in removeMe)
                {
                    instances[group].Remove(instance);
                    lock (pools)
                    {
                        //if there are too few in the pool, add to the pool!
                        if (pools.ContainsKey(instance.effectName))
                        {
                            // An instance goes back only when its effect has a pool below target;
                            // otherwise it is dropped.
                            if (pools[instance.effectName].poolSize > pools[instance.effectName].instances.Count)
                            {
                                pools[instance.effectName].instances.Add(instance);
                            }
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Rendering holds the group's list lock so the worker cannot add or remove instances
        /// mid-draw; unknown groups draw nothing.
        /// </summary>
        public void Draw(string group)
        {
            if (!instances.ContainsKey(group))
            {
                return;
            }                        

            lock (instances[group])
            {
                foreach (particleEffectInstance instance in instances[group])
                {
                    pRenderer.RenderEffect(instance.effect);
                }
            }

        }       
    }
}
