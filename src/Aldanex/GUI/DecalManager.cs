/*
 * Holds decals in a list whose order is also the draw order, so they are drawn in the order they
 * were added. update advances every decal and then removes those no longer alive. draw opens and
 * closes its own sprite batch, while drawBatched draws into a batch the caller has already begun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Aldanex.GUI
{
    /// <summary>
    /// Simple class to keep decals in an array, on top of others.
    /// </summary>
    class decalManager : List<IDecal>
    {
        public decalManager()
        {
        }

        public void clearDecals()
        {
            base.Clear();
        }
        /// <summary>
        /// Adds a decal, and throws if it is a duplicate/null.
        /// </summary>
        /// <param name="newDecal"></param>
        public void addDecal(IDecal newDecal)
        {
            if ( newDecal == null)
            {
                throw new InvalidOperationException("Cannot add null decal to list");
            }
            else if (this.Contains(newDecal))
            {
                // Contains compares with the decal type's Equals, so a decal equal to one already
                // held is refused.
                throw new InvalidOperationException ("Cannot readd same decal");
            }
            this.Add(newDecal);
        }
        #region sprite interface
        public void update(Microsoft.Xna.Framework.GameTime gameTime)
        {
			// Dead decals are gathered here and removed after the loop, because removing from a
			// List while enumerating it makes the enumerator throw.
			List<IDecal> died = new List<IDecal>(); 
			
            foreach (IDecal decal in this) 
			{
                 decal.update(gameTime);
				 if (!decal.alive)
				 {
					 died.Add(decal);
				 }
            }
			foreach (IDecal die in died)
			{
				this.Remove(die);
			}
        }

        public void draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            drawBatched(spriteBatch);
            spriteBatch.End();
        }

        public void drawBatched(SpriteBatch spriteBatch)
        {
            foreach (IDecal decal in this)
            {
                decal.drawBatched(spriteBatch);
            }
        }
        #endregion
    }
}
