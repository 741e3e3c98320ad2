/*
 * Renders the first logical player's avatar into an off-screen render target that a GUI can draw
 * as a texture. When no profile with an avatar is signed in, it shows a random avatar instead.
 * loadContent must run before update and render, because it stores the device and builds the
 * target, the renderer and both animations. update rechooses the avatar, sets the camera, and
 * advances the idle or celebration animation into finalBoneTransforms. render draws those bones
 * into the target and exposes the result as renderOutput.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Aldanex.Input;

namespace Aldanex.GUI
{
	class AvatarPictureBox
	{
		#region Fields
		AvatarDescription avatarDescription;
		AvatarRenderer avatarRenderer;
		AvatarAnimation idleAnimation;
		AvatarAnimation winAnimation;

		/// <summary>
		/// Stays true from playWin until the celebration animation reaches its end. While it is
		/// set, both the bones and the facial expression come from the win animation.
		/// </summary>
		bool celebrating = false;

		/// <summary>
		/// True while a generated avatar is shown, so the avatar can be replaced once a signed-in
		/// profile with an avatar appears.
		/// </summary>
		bool random = false;

		/// <summary>
		/// This only reserves capacity. The list stays empty until loadContent adds one identity
		/// matrix per bone, and the copy loops run over Count.
		/// </summary>
		List<Matrix> finalBoneTransforms = new List<Matrix>(AvatarRenderer.BoneCount);

		Matrix world;
		Matrix view;
		Matrix projection;

		float aspect;

		Vector2 _size;

		GraphicsDevice device = null;

		RenderTarget2D renderTarget;

		int angle = 0;
		#endregion

		#region PublicProp
		public Texture2D renderOutput
		{
			get;
			protected set;
		}

		public Vector2 size
		{
			get
			{
				return _size;
			}

			// Changing the size rebuilds the aspect ratio, the projection and the render target.
			set
			{
				_size = value;
				calculatePerspective();
				projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, aspect, 0.01f, 200.0f);
				generateRenderTarget();
			}
		}
		#endregion

		#region Help
		protected void generateRenderTarget()
		{
			if (device == null)
			{
				return;
			}

			// A size under one pixel leaves no target, and render then returns without drawing.
			if (_size.X < 1 || _size.Y < 1)
			{
				renderTarget = null;
				return;
			}

			// The target is twice the requested size in each direction, so a size of 128x96 gives
			// a 256x192 target.
			renderTarget = new RenderTarget2D(device, (int)_size.X * 2, (int)_size.Y * 2, false, SurfaceFormat.Color, DepthFormat.None);
		}

		void calculatePerspective()
		{
			// A zero side yields an aspect of 0 instead of an infinite or NaN ratio.
			if (_size.X == 0 || _size.Y == 0)
			{
				aspect = 0;
				return;
			}

			aspect = _size.X / _size.Y;
		}
		#endregion
		
		/// <summary>
		/// Finds the current Avatar description and attempts to
		/// create a renderer to visualize it
		/// </summary>
		void updateAvatarModel()
		{
			PlayerIndex whichPlayer = LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One);
			//If we've got an avatar description and still a player, no need to change
			if (avatarDescription != null && Gamer.SignedInGamers[whichPlayer] != null && !random)
			{
				return;
			}

			// When a random avatar is already shown and nobody is signed in, the same random
			// avatar is kept instead of a new one being generated every frame.
			if (avatarDescription != null && Gamer.SignedInGamers[whichPlayer] == null && random)
			{
				return;
			}
			//Otherwise, let's get the current player
			if (Gamer.SignedInGamers[whichPlayer] != null && Gamer.SignedInGamers[whichPlayer].Avatar.Description != null)
			{
				random = false;

				avatarDescription = new AvatarDescription(Gamer.SignedInGamers[whichPlayer].Avatar.Description);
			}
			else
			{
				random = true;
				avatarDescription = AvatarDescription.CreateRandom();
			}

			// The old renderer is disposed before it is replaced, because a new one is built for
			// every avatar change.
			if (avatarRenderer != null)
			{
				avatarRenderer.Dispose();
			}
			avatarRenderer = new AvatarRenderer(avatarDescription);
		}

		public AvatarPictureBox(Vector2 _size)
		{
			// The property setter runs here, so aspect and projection are ready at once. The
			// target waits until loadContent supplies the device.
			size = _size;
		}

		public void loadContent(GraphicsDevice _device)
		{
			if (_device == null)
			{
				throw new InvalidOperationException("cannot pass null graphicsDevice");
			}

			// Later calls are ignored, so the device, animations and bone list are set up only
			// once.
			if (device != null)
			{
				return;
			}

			device = _device;

			generateRenderTarget();
			updateAvatarModel();

			idleAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand4);
			winAnimation = new AvatarAnimation(AvatarAnimationPreset.Celebrate);

			for (int i = 0; i < AvatarRenderer.BoneCount; i++)
			{
				finalBoneTransforms.Add(Matrix.Identity);
			}

			world = Matrix.CreateRotationY(MathHelper.Pi);
			projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, aspect, 0.01f, 200.0f);
		}

		public void playWin()
		{
			// The celebration restarts from the beginning even if one is already playing.
			winAnimation.CurrentPosition = TimeSpan.Zero;

			celebrating = true;
		}

		void updateAnim(GameTime gameTime)
		{
			if (celebrating)
			{
				// Passing false plays the celebration once, while the idle animation below loops.
				winAnimation.Update(gameTime.ElapsedGameTime, false);

				for (int i = 0; i < finalBoneTransforms.Count; i++)
				{
					finalBoneTransforms[i] = winAnimation.BoneTransforms[i];
				}

				if (winAnimation.CurrentPosition >= winAnimation.Length)
				{
					celebrating = false;
				}

				return;
			}

			idleAnimation.Update(gameTime.ElapsedGameTime, true);

			for (int i = 0; i < finalBoneTransforms.Count; i++)
			{
				finalBoneTransforms[i] = idleAnimation.BoneTransforms[i];
			}
		}

		public void update(GameTime gameTime)
		{
			updateAvatarModel();

			// The camera sits 0.8 units up and 2 units out and looks at height 1.0.
			view = Matrix.CreateLookAt(new Vector3(0, 0.8f, 2.0f), new Vector3(0, 1.0f, 0), Vector3.Up);

			avatarRenderer.World = world;
			avatarRenderer.View = view;
			avatarRenderer.Projection = projection;

			// Until the renderer has loaded, the bones keep their previous values, which are
			// identities at first.
			if (avatarRenderer.IsLoaded)
			{
				updateAnim(gameTime);
			}
		}

		public void render()
		{
			if (renderTarget == null)
			{
				return;
			}

			device.SetRenderTarget(renderTarget);

			device.Clear(ClearOptions.Target, Color.Transparent, 1, 0);

			//Draw into the render target
			avatarRenderer.Draw(finalBoneTransforms, celebrating ? winAnimation.Expression : idleAnimation.Expression);

			// Drawing goes back to the back buffer so that later draws don't land in the avatar
			// target.
			device.SetRenderTarget(null);

			//Get image data that we can draw
			renderOutput = renderTarget;
		}
	}
}
