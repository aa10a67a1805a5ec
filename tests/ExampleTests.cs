/*
 * Checks the Spine example scenes by loading each one, stepping time with typed commands through
 * the shared base class, and comparing positions, rotations, scales and model flags with expected
 * values at fixed moments. Times are counted from the scene's load frame, and each test starts
 * from the state the base constructor resets.
 */
using Spine.Unity.Examples;
using UnityEngine;
using Xunit;

public class ExampleTests : GameTest
{
	// The frame that loads the scene starts the tweens and moves them too.
	const string FirstSecond = "wait 0.98333";

	/// <summary>
	/// Compares to three decimal places, which absorbs the rounding that frame steps leave in
	/// tweened values.
	/// </summary>
	static void Near(float expected, float actual) => Assert.Equal(expected, actual, 3);

	[Fact]
	public void BasicsCubesMoveToTheirOffsetAndBackForever()
	{
		Load("Basics");
		var basics = Find<Basics>();
		// The load frame already ran 1/60 ≈ 0.01667 s, so this wait ends one second after loading:
		// 0.01667 + 0.98333 = 1.
		Run(FirstSecond);
		Near(-2, basics.cubeA.position.x);
		Near(2, basics.cubeA.position.y);
		Near(0, basics.cubeB.position.x);
		Near(2, basics.cubeB.position.y);
		Run("wait 1");
		Near(0, basics.cubeA.position.y);
		Near(2, basics.cubeB.position.x);
		// After 11 s in total cube A's x is again -2, so the motion keeps repeating rather than
		// stopping after one pass.
		Run("wait 9");
		Near(-2, basics.cubeA.position.x);
	}

	[Fact]
	public void SequenceRisesTurnsShrinksAndMovesYoyoFourTimes()
	{
		Load("Sequences");
		var target = Find<Sequences>().target;
		Run(FirstSecond);
		Near(2, target.position.y);
		Near(135, target.rotation.eulerAngles.y);
		Near(1, target.localScale.y);
		Near(2, target.position.x);
		Run("wait 1");
		Near(0.2f, target.localScale.y);
		Near(4, target.position.x);
		Run("wait 2");
		Near(0, target.position.y);
		Near(0, target.position.x);
		Run("wait 4");
		Near(1, target.localScale.y);
		Run("wait 2");
		Near(0, target.position.x);
		Near(1, target.localScale.y);
	}

	[Fact]
	public void CameraFollowsItsTargetClampedAndSmoothed()
	{
		Load("SpineExamples");
		var camera = Find<ConstrainedCamera>();
		camera.target.position = new Vector3(20, 2);
		Run("wait " + Frame);
		// One frame after the target jumps, the camera has moved 5 * 5 / 60 ≈ 0.417 along x. Five
		// seconds later it rests at x 5 and y 3 although the target is at (20, 2), and z stays at
		// -10.
		Near(5 * 5 * Frame, camera.transform.position.x);
		Run("wait 5");
		Near(5, camera.transform.position.x);
		Near(3, camera.transform.position.y);
		Near(-10, camera.transform.position.z);
	}

	[Fact]
	public void DraggingMovesTheObjectByThePointersMotion()
	{
		Load("SpineExamples");
		Find<ConstrainedCamera>().enabled = false;
		var boy = Find<DraggableTransform>().transform;
		// The first drag starts off the object, so the object stays at x 0.
		Run("mouse 1300 500", "hold Submit", "wait 0.1", "mouse 1192 500", "wait 0.1", "release Submit");
		Near(0, boy.position.x);
		Run("mouse 960 540", "wait 0.1", "hold Submit", "wait 0.1", "mouse 1152 432", "wait 0.1", "release Submit", "mouse 1300 300", "wait 0.1");
		// 192 px is a tenth of a 1920 px width. With a view 10 units tall at 16:9, that is 0.1 *
		// 17.78 ≈ 1.778 units. The 108 px downward move gives y -1. The pointer move after release
		// must not drag the object any further.
		Near(192 / 1920f * 10 * 16 / 9, boy.position.x);
		Near(-1, boy.position.y);
	}

	[Fact]
	public void InputDrivesTheModel()
	{
		Load("SpineExamples");
		var model = Find<SpineboyBeginnerModel>();
		int shots = 0;
		model.ShootEvent += () => shots++;
		Run("axis Horizontal 1", "wait 0.5");
		// Half a second of full right input moves the model 2 units.
		Near(2, model.transform.position.x);
		Assert.True(model.running && !model.facingLeft);
		Run("axis Horizontal -1", "wait 0.1", "axis Horizontal 0", "wait 0.1");
		Assert.True(model.facingLeft && !model.running);

		Run("press Jump", "wait 0.3", "press Jump", "wait 0.2");
		Assert.False(model.jumping);
		Run("hold Fire1", "wait 1", "release Fire1");
		// Holding fire for one second yields four shot events.
		Assert.Equal(4, shots);
	}
}
