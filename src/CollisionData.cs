/*
 * Wraps a color array handed in at construction in one public field.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ArrowInTheKnee
{
	class CollisionData
	{
		public Color[] Data;

		public CollisionData(Color[] data)
		{
			Data = data;
		}
	}
}
