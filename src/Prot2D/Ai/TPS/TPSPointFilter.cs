/*
 * Enumerations that weight candidate tactical positions by distance from a puppet, filter them by
 * side relative to an attention target, and choose how a spot is picked.
 */
using Prot2D;

namespace Prot2D.Ai.TPS
{
    public enum WeightFilter
    {
        none = 0,
        min_distance_from_puppet = 2,
        max_distance_from_puppet = 4,
    }

    public enum ConditionFilter
    {
        none = 0,
        empty_for_puppet = 2,
        left_side_from_attentionTarget = 4,
        right_side_from_attentionTarget = 8,
        top_side_from_attentionTarget = 16,
        bottom_side_from_attentionTarget = 32,
        /// <summary>
        /// Equals 4 | 8 | 16 | 32 = 60, so it leaves out empty_for_puppet.
        /// </summary>
        all_sides_from_attentionTarget = left_side_from_attentionTarget | right_side_from_attentionTarget | top_side_from_attentionTarget | bottom_side_from_attentionTarget,
    }

    public enum SpotEvaluatorOpions
    {
        FindClossest,
        FindClossestEqualPackageId,
    }
}
