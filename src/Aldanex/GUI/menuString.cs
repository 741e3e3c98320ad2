/*
 * A text menu entry that sways sideways while it is selected. Update ramps lerpFactor up toward 1
 * while the entry is selected and back down to 0 otherwise, and advances a cosine sway. draw
 * blends between the resting spot and the swayed spot by that factor. The spot is measured from
 * the menu rectangle, optionally shifted to its middle and optionally centred on the string.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Aldanex.GUI
{
	public class menuString
	{
		protected Vector2 offset;
		protected Vector2 animOffset;
		protected Vector2 animLerpOffset;
		public string str
		{
			get;
			set;
		}
		public Vector2 position
		{
			get;
			set;
		}

		protected float lerpDelta;
		protected float lerpFactor;

		protected float animAngle;

		public menuString(string _str, Vector2 _position)
		{
			str = _str;
			position = _position;

			offset = Vector2.Zero;

			animAngle = 0;
			animOffset = Vector2.Zero;
			animLerpOffset = Vector2.Zero;

			lerpFactor = 0;
		}

		public void Update(GameTime gameTime, bool selected)
		{
			// The factor moves by 0.02 per call, not per unit of time, so a full ramp takes 50
			// updates.
			lerpDelta = -0.02f;
			if (selected)
			{
				lerpDelta = 0.02f;
				// The angle grows 120 degrees per second, 0.01745 converts degrees to radians, and
				// the sway spans ±20 pixels. After deselection, the last sway value is kept while
				// the entry eases back.
				animAngle += (float)gameTime.ElapsedGameTime.Milliseconds / 1000.0f * 120.0f;
				animOffset.X = (float)Math.Cos(0.01745f * animAngle) * 20;
			}

			lerpFactor += lerpDelta;

			if (lerpFactor < 0)
			{
				lerpFactor = 0;
			}

			if (lerpFactor > 1)
			{
				lerpFactor = 1;
			}
		}

		public void draw(SpriteBatch spriteBatch, SpriteFont font, Rectangle menuRect, bool centered, bool menuCenter, Color color)
		{
			if (offset.X != menuRect.X || offset.Y != menuRect.Y)
			{
				offset.X = menuRect.X;
				offset.Y = menuRect.Y;
			}

			Vector2 actualOffset = Vector2.Zero;

			if (menuCenter)
			{
				actualOffset.X = menuRect.Width / 2;
			}

			if (centered)
			{
				// With centered set, position is the middle of the text. An 80x20 string at (100,
				// 50) is drawn from (60, 40).
				Vector2 strCenter = font.MeasureString(str);

				strCenter.X = position.X - strCenter.X / 2;
				strCenter.Y = position.Y - strCenter.Y / 2;

				animLerpOffset = Vector2.Lerp(strCenter + offset + actualOffset, strCenter + offset + actualOffset + animOffset, lerpFactor);

				spriteBatch.DrawString(font, str, animLerpOffset, color);
				return;
			}

			animLerpOffset = Vector2.Lerp(position + offset + actualOffset, position + offset + actualOffset + animOffset, lerpFactor);

			spriteBatch.DrawString(font, str, animLerpOffset, color);
		}
	}
}
