/*
 * Spine-Unity component contracts that expose a Skeleton, its data asset or an AnimationState,
 * plus update-phase events whose handlers get the raising component.
 */
namespace Spine.Unity
{
	public interface IAnimationStateComponent
	{
		AnimationState AnimationState { get; }
	}

	public interface ISkeletonAnimation
	{
		event UpdateBonesDelegate UpdateLocal;

		event UpdateBonesDelegate UpdateWorld;

		event UpdateBonesDelegate UpdateComplete;

		void LateUpdate();

		Skeleton Skeleton { get; }
	}

	public interface ISkeletonComponent
	{
		SkeletonDataAsset SkeletonDataAsset { get; }

		Skeleton Skeleton { get; }
	}

	public delegate void UpdateBonesDelegate(ISkeletonAnimation animatedSkeletonComponent);
}
