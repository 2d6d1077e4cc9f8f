/*
 * Contract for one music stream, as the audio service hands it out by MusicStreamId.
 */
namespace TorreDor
{
    public interface IMusicStream
    {
    }
}
