/*
 * View side of a board item: HandleItemEvents consumes a list of item events and returns a float.
 * Position and layer are updated per call, UpdateLayer's color defaults to null, and Remove's
 * delay defaults to zero.
 */
using System.Collections.Generic;
using Alsanor.Utils.Math;

namespace TorreDor
{
    public interface IComponentView : IItemView
    {
        float HandleItemEvents(List<ItemEvents.Event> listOfEvents);
        void UpdatePosition(float x, float y);
        void UpdateLayer(int index, string spriteName, string layerName, int cullingLayer, Vector4<float> color = null);
        void Remove(float delay = 0f);
    }
}
