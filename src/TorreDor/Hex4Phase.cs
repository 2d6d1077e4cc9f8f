/*
 * A phase whose finish is reported through an optional signal; with no signal set, finishing does
 * nothing.
 */
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class Hex4Phase : Phase
    {
        public Signal onFinish { get; set; }

        public override void Finish()
        {
            if (onFinish != null)
            {
                onFinish.Dispatch();
            }
        }
    }
}
