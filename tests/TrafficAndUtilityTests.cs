/*
 * Runs the example's scenes through the Play and Host helpers and checks AI traffic, the objective
 * arrow, mesh merging, a camera-relative push and weighted random choice. Each test begins with
 * Play.Start or Host.Reset, so no state carries over between them. Host.Step and Host.Seconds then
 * advance simulated time before the assertions.
 */
using System;
using UnityEngine;
using Xunit;

public class TrafficAndUtilityTests {

	[Fact]
	public void TrafficDrivesAICarsInsideTheTriggerAndLetsThemGo() {
		Play.Start("Game");
		GameObject ai = GameObject.Find("AI Car");
		GameObject trigger = GameObject.Find("Traffic Trigger");
		float z = ai.transform.position.z;
		Host.Trigger(trigger, ai.GetComponent<Collider>());
		Host.Seconds(1);
		// After one second inside the trigger, the AI car must have gained more than 5 units along
		// z.
		Assert.True(ai.transform.position.z > z + 5);
		// Passing false ends the overlap, after which the car's z must stay fixed for a second.
		Host.Trigger(trigger, ai.GetComponent<Collider>(), false);
		z = ai.transform.position.z;
		Host.Seconds(1);
		Assert.Equal(z, ai.transform.position.z);
	}

	[Fact]
	public void ArrowTurnsAboutTheVerticalOnly() {
		Play.Start("Game");
		ObjectiveFinder arrow = Play.Find<ObjectiveFinder>("Arrow");
		GameObject goal = new GameObject("Goal");
		// Equal x and z offsets of 10 give a yaw of atan2(10, 10) = 45°, and the 20-unit rise must
		// leave the x and z angles at 0.
		goal.transform.position = arrow.transform.position + new Vector3(10, 20, 10);
		arrow.Goal = goal.transform;
		Host.Step();
		Vector3 angles = arrow.transform.eulerAngles;
		Assert.Equal(0f, angles.x, 3);
		Assert.Equal(0f, angles.z, 3);
		Assert.Equal(45f, angles.y, 2);
		// With no goal, the arrow keeps its last heading of 45°.
		arrow.Goal = null;
		Host.Step();
		Assert.Equal(45f, arrow.transform.eulerAngles.y, 2);
	}

	[Fact]
	public void MeshMergerJoinsChildMeshesIntoOneSkinnedMesh() {
		Host.Reset();
		GameObject root = new GameObject("Merged");
		Material first = null;
		// Pass 0 uses the root and pass 1 a child, each with one triangle, so the merge yields 6
		// vertices with the second triangle offset by 3.
		for (int i = 0; i < 2; i++) {
			GameObject part = i == 0 ? root : new GameObject("Part " + i);
			if (i > 0) part.transform.parent = root.transform;
			part.AddComponent<MeshRenderer>().material = new Material();
			first = first ?? part.renderer.material;
			Mesh mesh = part.AddComponent<MeshFilter>().mesh;
			mesh.vertices = new[] { Vector3.zero, Vector3.up, Vector3.right * (i + 1) };
			mesh.normals = new[] { Vector3.up, Vector3.up, Vector3.up };
			mesh.uv = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 0) };
			mesh.triangles = new[] { 0, 1, 2 };
		}
		MeshMerger merger = root.AddComponent<MeshMerger>();
		Host.Step();
		SkinnedMeshRenderer skinned = root.GetComponent<SkinnedMeshRenderer>();
		Assert.Equal(6, skinned.sharedMesh.vertices.Length);
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, skinned.sharedMesh.triangles);
		Assert.Equal(2, skinned.bones.Length);
		Assert.Same(first, skinned.material);
		// Vertex 4 belongs to the child's triangle, so it must follow bone 1.
		Assert.Equal(1, skinned.sharedMesh.boneWeights[4].boneIndex0);
		// Each source renderer must be gone or disabled.
		Assert.All(merger.meshFilters, f => Assert.False(f.GetComponent<MeshRenderer>() is { enabled: true }));
	}

	[Fact]
	public void TestClassGivesOnePushRightAndForwardOfTheCamera() {
		Host.Reset();
		GameObject cam = new GameObject("Camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		// A 90° yaw turns camera forward into +x and camera right into -z, giving the expected
		// (20, 0, -20).
		cam.transform.rotation = Quaternion.Euler(0, 90, 0);
		GameObject body = new GameObject("Body");
		body.AddComponent<Rigidbody>();
		body.AddComponent<TestClass>();
		Host.Step(30);
		Assert.Equal(20f, body.rigidbody.velocity.x, 3);
		Assert.Equal(-20f, body.rigidbody.velocity.z, 3);
	}

	[Fact]
	public void ChooseByRandomPicksByWeightAndThrowsWhenWeightsRunOut() {
		var single = new[] { ProportionValue.Create(1.0, "only") };
		for (int i = 0; i < 50; i++) Assert.Equal("only", single.ChooseByRandom());
		// With zero total weight, nothing can be picked and the call throws.
		var none = new[] { ProportionValue.Create(0.0, "never") };
		Assert.Throws<InvalidOperationException>(() => none.ChooseByRandom());
	}
}
