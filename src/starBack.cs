using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using M3Game;

//CLass to create simple starfield background

class StarBack
{
    /// <summary>
    /// One star; its distance sets both its drawn size and its fall speed, so nearer stars look
    /// bigger and fall faster.
    /// </summary>
    private class star
    {
        static Random rand;
        Vector2 Position;
        float scale;
        float rotation;
        float distance;
        float speed;
        public star()
        {
            // Initial stars are spread over the screen and some way above it, so the field is
            // already full on the first frame.
            reset(false);
        }
        public void reset()
        {
            reset(true);
        }
        
        public void reset(bool offScreen)
        {

            //Create new values for star
            if (rand == null)
                rand = new Random();
            // Reset stars start anywhere up to one screen height above the top, staggering their
            // arrival.
            if(offScreen)
             Position = new Vector2(rand.Next(0,1280),rand.Next(-720,0));
            else
                Position = new Vector2(rand.Next(0, 1280), rand.Next(-320, 720));
            // Distance is picked once, from 1 to 99, and kept across resets, so each star keeps
            // its size and speed.
            if(distance == 0)
                 distance = rand.Next(1,100);
             scale = distance / 120;
             //speed in pixels per second
             speed = distance*distance*0.01f; //Arbitary function that gives pretty looking results for star fields
             rotation = MathHelper.ToRadians(rand.Next(0, 360));
        }
        public void update(float deltaT)
        {
            Position += new Vector2(0.0f, speed*deltaT*0.2f);

            // 750 leaves a margin past the 720 screen bottom so rotated, scaled stars are fully
            // gone before recycling.
            if (Position.Y > 750)
                reset();
        }

        public void render(SpriteBatch spriteBatch, Texture2D texture)
        {
            spriteBatch.Draw(texture, Position, null, Color.White , rotation, Vector2.Zero, scale, SpriteEffects.None, 1.0f);
        }
    }

    private List<star> stars;
    private Texture2D starTex;
    /// <summary>
    /// Constructor - creates an empty star field
    /// </summary>
    public StarBack()
    {
        stars = new List<star>();
        for (int ix = 0; ix < 100; ix++)
            stars.Add(new star());
    }

    public void loadContent(ContentManager content)
    {
        starTex = content.Load<Texture2D>(@"Shared\Particles\Textures\star1");
    }

    public void update(GameTime gameTime)
    {
        float deltaT = gameTime.ElapsedGameTime.Milliseconds / 1000.0f;

        foreach(star star in stars)
        {
            star.update(deltaT);
        }

    }

    public void draw(SpriteBatch spriteBatch)
    {
        spriteBatch.Begin();

        foreach (star star in stars)
        {
            star.render(spriteBatch, starTex);
        }


        spriteBatch.End();
    }
}
