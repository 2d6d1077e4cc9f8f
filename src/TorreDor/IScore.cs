/*
 * Score holder that adds amounts per field index, takes a float multiplier, and reports per-field
 * scores beside settable totals.
 */
namespace TorreDor
{
    public interface IScore
    {
        int amount { get; set; }
        int amountBySkill { get; set; }

        void AddScore(int amount, int fieldIndex);
        void SetMultiplier(float multiplier);
        int GetFieldScore(int fieldIndex);
        void Reset();
    }
}
