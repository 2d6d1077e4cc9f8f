/*
 * GetFlyStarByID returns a GAFMovieClip for a star number, and ResumeFlyStar takes such a clip
 * back as its cache.
 */
using Alsanor.Strange.Mediators;
using GAF.Core;

namespace TorreDor
{
    public interface IBaseWorldMapView
    {
        GAFMovieClip GetFlyStarByID(int starNum);
        void ResumeFlyStar(GAFMovieClip cache);
    }
}
