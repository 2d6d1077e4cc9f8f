/*
 * Update here takes a float deltaTime, unlike IUpdateable's JSON Update; total and delta are
 * get-only.
 */
namespace TorreDor
{
    public interface ITimeTicker
    {
		int startTime { get; set; }
        float total { get; }
        float delta { get; }
        void Update(float deltaTime);
    }
}
