/*
 * Pairs a texture asset name with its loaded texture. image stays null until LoadContent runs, and
 * Clone gives a copy that shares the same texture object.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

class ImageInfo
{
    string textureFile;
    public Texture2D image
    {
        get;
        protected set;
    }
    public ImageInfo(string _textureFile)
    {
        textureFile = _textureFile;
    }
    private ImageInfo()
    {
    }

    public virtual void LoadContent(ContentManager content)
    {
        image = content.Load<Texture2D>(textureFile);
    }

    public virtual ImageInfo Clone()
    {
        return new ImageInfo() { image = this.image, textureFile = this.textureFile };
    }
}
