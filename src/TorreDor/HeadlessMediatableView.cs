/*
 * IMediatableView with no visual object. Mediate, Init, Remove and both sub-view removal methods
 * do nothing, and its events are never raised here. CreateSubView ignores its argument and returns
 * another headless instance with viewId and prefabId unset.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class HeadlessMediatableView : IMediatableView
    {
        public string viewId { get; set; }
        public string prefabId { get; set; }
        
        public Type GetViewType()
        {
            return GetType();
        }

        public void RemoveSubView(string path)
        {
        }

        public void RemoveAllSubViews()
        {
        }

        public event Action<IMediatableView> mediate;
        public event Action cleanUp;

        public void Mediate(IMediatableView view)
        {
        }

        public IMediatableView CreateSubView(string prefabId)
        {
            return new HeadlessMediatableView();
        }

        public void Init()
        {
            
        }

        public void Remove()
        {
            
        }
    }
}
