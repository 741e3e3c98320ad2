/*
 * Four directions plus none, for no direction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

enum direction { up, down, left, right, none };
