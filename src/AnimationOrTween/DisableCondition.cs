/*
 * Disable conditions valued -1, 0 and 1, with DoNotDisable at zero.
 */
namespace AnimationOrTween
{
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable,
		DisableAfterForward
	}
}
