/*
 * Declares a particle manager contract and a static holder for its implementation: effects are
 * fired or created by name at a position with a life value, optionally into a named group, and
 * each group is cleared, updated and drawn on its own.
 */
using System;
using Aldanex.Components;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Aldanex.Particles
{
    public interface IMintParticles
    {
        void fireEffect(String effect, Vector2 _position, int life);
        void fireEffect(String effect, Vector2 _position, int life, String group);

        void initPool(String effect, int poolSize);

        void addInstance(particleEffectInstance nInst, String group);

        particleEffectInstance createEffect(String effect, Vector2 _position, int life);

        void Clear(String group);
        void Update(GameTime gameTime, String group);
        void Draw(String group);

    };

    public static class Instance
    {
        public static IMintParticles Manager;
    }
}
