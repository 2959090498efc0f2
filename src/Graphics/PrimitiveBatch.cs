/*
 * Collects colored 2D vertices between Begin and End and draws them in a single call through a
 * BasicEffect with vertex colors on. Begin sets the primitive type and empties the list, AddVertex
 * appends one vertex at depth 0, and End draws the whole primitives and empties the list again.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ArrowInTheKnee.Graphics
{
    /// <summary>
    /// Draws lines in screen coordinates: the vertices added between Begin and End are drawn as
    /// the primitive type given to Begin.
    /// </summary>
    class PrimitiveBatch
    {
        readonly List<VertexPositionColor> _vertices = new List<VertexPositionColor>();
        PrimitiveType _primitiveType;

        readonly GraphicsDevice _device;
        readonly BasicEffect _effect;

        public PrimitiveBatch(GraphicsDevice graphicsDevice)
        {
            _device = graphicsDevice;
            _effect = new BasicEffect(graphicsDevice);
            _effect.VertexColorEnabled = true;
        }

        public void Begin(PrimitiveType primitiveType)
        {
            _primitiveType = primitiveType;
            _vertices.Clear();
        }

        public void AddVertex(Vector2 vertex, Color color)
        {
            _vertices.Add(new VertexPositionColor(new Vector3(vertex, 0), color));
        }

        public void End()
        {
            // Any type but LineList counts as three vertices a primitive, and integer division
            // drops leftovers, e.g. 5 vertices as a LineList draw 2 lines.
            int verticesPerPrimitive = _primitiveType == PrimitiveType.LineList ? 2 : 3;
            int primitiveCount = _vertices.Count / verticesPerPrimitive;

            if (primitiveCount > 0)
            {
                Viewport viewport = _device.Viewport;
                // Left 0, right width, bottom height, top 0, so one unit is one pixel and y grows
                // downward.
                _effect.Projection = Matrix.CreateOrthographicOffCenter(0, viewport.Width, viewport.Height, 0, 0, 1);
                _effect.CurrentTechnique.Passes[0].Apply();
                _device.DrawUserPrimitives(_primitiveType, _vertices.ToArray(), 0, primitiveCount);
            }

            _vertices.Clear();
        }
    }
}
