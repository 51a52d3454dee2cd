/*
 * Drives the lesson through the Play helpers. Each test opens a scene with Lobby or Lesson, sends
 * text commands through Do (clicks, presses, drags, mouse and touch moves, values set on controls,
 * waits, tracking statuses), then looks up objects by path with Obj and Get and checks them with
 * xunit asserts and Near. Three tests call MakeStudent and then a command method on the Player's
 * PlayerWorldController, and check the world's state afterwards. Where a screen position has to
 * become a world direction, the expected vector is worked out inline from the camera's 60 degree
 * view.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vuforia;
using Xunit;
using static Play;

/// <summary>One test for each job the lesson does, through the start's scenes and commands.</summary>
public class JobTests {
    [Fact]
    public void LobbyOrbitsDragsAndStartsTheLesson() {
        Lobby();
        Vector3 before = Obj("Main Camera").transform.position;
        // Dragging the info panel by 10,5 is expected both to move the panel by that much and to
        // orbit the camera upward, ending with z below -0.3.
        Do("drag InfoPanel 10 5", "wait 10");
        Vector3 after = Obj("Main Camera").transform.position;
        Assert.True(after.y > before.y && after.z < -0.3f, "the camera orbits and rises: " + after);
        Near(new Vector3(10, 5, 0), Obj("InfoPanel").transform.localPosition);
        Assert.NotNull(EventSystem.current);

        // Leaving the lobby destroys the info panel, but the same EventSystem.current is still
        // expected to exist in the lesson.
        Do("click SingleButton");
        Assert.Null(Obj("InfoPanel"));
        Assert.NotNull(Obj("TheWorld"));
        Assert.NotNull(EventSystem.current);
    }

    [Fact]
    public void LessonStartsWithEarthAndTheTeacher() {
        Lesson();
        Assert.True(Obj("TheWorld/Earth").activeSelf);
        Assert.False(Obj("TheWorld/Mars").activeSelf);
        Assert.Null(Obj("Earth(Clone)"));
        // Earth's three parts give one toggle label each, in this order.
        Assert.Equal(new[] { "Surface", "Atmosphere", "Magnetosphere" }, Obj("Toggles").GetComponentsInChildren<Text>().Select(t => t.text));
        Dropdown dropdown = Get<Dropdown>("WorldDropdown");
        // The dropdown ends with the ADD WORLD entry after the loaded worlds, so the number of
        // that index grows as worlds are added.
        Assert.Equal(new[] { "Earth", "Mars", "ADD WORLD" }, dropdown.options.Select(o => o.text));
        Assert.Equal(0, dropdown.value);
        Assert.StartsWith("Earth", Obj("GUI_Infoscreen").GetComponentInChildren<Text>().text);
        PlayerManager pm = Get<PlayerManager>("PlayerManager");
        Assert.True(pm.localPlayer.GetComponent<PlayerNetworkController>().isTeacher);
        Assert.Contains(pm.localPlayer, pm.players);
        Assert.True(VuforiaRuntime.Instance.HasInitialized);
        Assert.False(Get<VuforiaBehaviour>("Main Camera").enabled);
        Assert.Equal("AR off", Text("ARInfo"));
    }

    [Fact]
    public void SwitchWorldByButtonDropdownAndFromTheTeacher() {
        Lesson();
        // NextWorld moves from Earth to Mars and then wraps back to Earth on the second click. The
        // dropdown, the toggles and the info screen all follow each switch.
        Do("click NextWorld");
        Assert.True(Obj("TheWorld/Mars").activeSelf);
        Assert.False(Obj("TheWorld/Earth").activeSelf);
        Assert.Equal(1, Get<Dropdown>("WorldDropdown").value);
        Assert.Equal(new[] { "Surface", "Phobos" }, Obj("Toggles").GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.StartsWith("Mars", Obj("GUI_Infoscreen").GetComponentInChildren<Text>().text);
        Do("click NextWorld");
        Assert.True(Obj("TheWorld/Earth").activeSelf);
        Do("set WorldDropdown 1");
        Assert.True(Obj("TheWorld/Mars").activeSelf);

        MakeStudent();
        // The world change is sent as the student's command, and the teacher's dropdown is
        // expected to follow it back to index 0.
        Player.GetComponent<PlayerWorldController>().CallCmdGoToWorld("Earth");
        Do("wait 0.1");
        Assert.True(Obj("TheWorld/Earth").activeSelf);
        Assert.Equal(0, Get<Dropdown>("WorldDropdown").value);

        WorlController wc = Get<WorlController>("TheWorld");
        wc.ChangeWorldTo("Venus", true);
        // An unknown name and an out-of-range index each log a warning, and worldIndex keeps
        // Earth's 0.
        wc.SelectWorld(7);
        Assert.Contains("Warning: The world that we are going to does not exist with the name: Venus", Log.ToString());
        Assert.Contains("Warning: The world that we are going to does not exist with the name: worldindex: 7", Log.ToString());
        Assert.Equal(0, wc.worldIndex);
    }

    [Fact]
    public void AddWorldsFromColladaFiles() {
        Lesson();
        // Index 2 is ADD WORLD: choosing it opens the add panel and puts the dropdown back on the
        // current world, 0.
        Do("set WorldDropdown 2");
        Assert.True(Obj("AddWorldPanel").activeSelf);
        Assert.Equal(0, Get<Dropdown>("WorldDropdown").value);
        Assert.True(Obj("TheWorld/Earth").activeSelf);

        Choose(Data("parts.dae"));
        Do("click AddFile");
        // The row's child 1 holds the chosen path and child 3 the world name taken from the file
        // name without its extension.
        Transform row = Obj("WorldsToAdd").transform.GetChild(0);
        Assert.Equal(Data("parts.dae"), row.GetChild(1).GetComponent<Text>().text);
        Assert.Equal("parts", row.GetChild(3).GetComponent<Text>().text);
        Do("click Done");
        Assert.Equal(new[] { "Earth", "Mars", "parts", "ADD WORLD" }, Get<Dropdown>("WorldDropdown").options.Select(o => o.text));
        Assert.False(Obj("AddWorldPanel").activeSelf);
        Assert.Equal(0, Obj("WorldsToAdd").transform.childCount);
        Assert.Equal(new[] { 0, 1, 2 }, Get<MeshFilter>("TheWorld/parts/parts/Tri").sharedMesh.triangles);
        // The five-vertex polygon is expected to become three triangles that share edges, 0-1-2,
        // 0-2-3 and 3-2-4.
        Assert.Equal(new[] { 0, 1, 2, 0, 2, 3, 3, 2, 4 }, Get<MeshFilter>("TheWorld/parts/parts/Poly").sharedMesh.triangles);
        Assert.Equal(5, Get<MeshFilter>("TheWorld/parts/parts/Poly").sharedMesh.vertexCount);

        // After "parts" was added, ADD WORLD sits at index 3. Adding the same file again is
        // expected to get the free name "parts1".
        Do("set WorldDropdown 3");
        Choose(Data("parts.dae"));
        Do("click AddFile");
        Assert.Equal("parts1", Obj("WorldsToAdd").transform.GetChild(0).GetChild(3).GetComponent<Text>().text);
        Do("click Cancel");
        Assert.False(Obj("AddWorldPanel").activeSelf);
        Assert.Equal(0, Obj("WorldsToAdd").transform.childCount);
    }

    [Fact]
    public void HideAndShowPartsAndLoadAMissingOne() {
        Lobby();
        // Switching the first toggle off hides Earth's Surface, and switching it back on shows it
        // again.
        Do("click SingleButton", "set Toggles/VisibilityToggle(Clone) off");
        Assert.False(Shown("TheWorld/Earth/Surface"));
        Do("set Toggles/VisibilityToggle(Clone) on");
        Assert.True(Shown("TheWorld/Earth/Surface"));

        MakeStudent();
        PlayerWorldController sender = Player.GetComponent<PlayerWorldController>();
        sender.CallCmdToggleWorldComponentVisibility(false, 1);
        Assert.False(Shown("TheWorld/Earth/Atmosphere"));
        // Earth has parts 0 to 2 only, so index 3 is expected to raise an error notification whose
        // action offers Load. Loading parts.dae through it adds "parts" as Earth's fourth child
        // and a fourth toggle.
        sender.CallCmdToggleWorldComponentVisibility(false, 3);
        Do("wait 0.1");
        Assert.Equal("Error", Text("NotificationPanel(Clone)/Title"));
        Assert.Equal("Load", Text("Action/ActionText"));
        Choose(Data("parts.dae"));
        Do("click Action");
        Assert.Null(Obj("NotificationPanel(Clone)"));
        Assert.Equal("parts", Obj("TheWorld/Earth").transform.GetChild(3).name);
        Assert.Equal(4, Obj("Toggles").transform.childCount);
    }

    [Fact]
    public void RotateByDragAndButtons() {
        Lesson();
        // A 100 px drag to the right, starting from the point taken as the screen centre, turns
        // the world, and the coordinate axis is expected to copy the rotation exactly.
        Do("mouse 400 300 down", "mouse 500 300", "mouse 500 300 up");
        // the drag point's ray, 100 px right of the centre, as the camera's 60 degrees give it
        double x = 0.25 * Math.Tan(Math.PI / 6) * 4 / 3, right = 2 * x / Math.Sqrt(1 + x * x);
        Transform world = Obj("TheWorld").transform;
        Near(new Vector3((float)-right, 0, 1).normalized, world.rotation * Vector3.forward);
        Assert.True(world.rotation == Obj("CoordinateAxis").transform.rotation);

        Quaternion before = world.rotation;
        Do("press RotateLeft", "wait 0.5", "release RotateLeft");
        Quaternion held = world.rotation;
        // Holding RotateLeft for half a second should turn the world between 10 and 90 degrees
        // about y, and nothing more once it is released.
        Assert.InRange((held * Quaternion.Inverse(before)).eulerAngles.y, 10f, 90f);
        Do("wait 0.5");
        Assert.Equal(held, world.rotation);

        // a drag over the UI turns nothing
        Do("mouse 400 300 down", "press ARInfo", "mouse 500 300", "release ARInfo", "mouse 500 300 up");
        Assert.Equal(held, world.rotation);
    }

    [Fact]
    public void ScaleByPinchWheelAndSlider() {
        Lesson();
        // The two touches move from 200 px apart to 240 px apart, a ratio of 1.2, which is the
        // expected scale.
        Do("touch 300 300 500 300", "touch 280 300 520 300", "touch end");
        Near(Vector3.one * 1.2f, Obj("TheWorld").transform.localScale);
        // One scroll step is expected to take the scale from 1.2 to 1.21, that is 0.01 more.
        Do("scroll 1");
        Near(Vector3.one * 1.21f, Obj("TheWorld").transform.localScale);
        Do("set OptionsToggle on", "set WorldSize 2.5");
        Assert.Equal("2.5", Text("WorldSizeValue"));
        Near(Vector3.one * 2.5f, Obj("TheWorld").transform.localScale);
    }

    [Fact]
    public void MoveTheWorldUnderThePointer() {
        Lesson();
        Do("click MoveWorld");
        Assert.Equal(0, Get<CanvasGroup>("ControlPanel").alpha);
        // The control panel fades to alpha 0 while MoveWorld waits for the pointer, and comes back
        // to 1 after the drag.
        Do("mouse 400 300 down", "mouse 600 300", "mouse 600 300 up", "wait 0.1");
        Assert.Equal(1, Get<CanvasGroup>("ControlPanel").alpha);
        // The pointer ends 200 px right of the centre, half the half-width, so x = 0.5 * tan 30° *
        // 4/3 ≈ 0.385 and n ≈ 1.0715. The world is expected at 3 times the unit ray (x, 0, 1)/n
        // with 3 taken off z, about (1.078, 0, -0.200), with its rotation left unchanged.
        double x = 0.5 * Math.Tan(Math.PI / 6) * 4 / 3, n = Math.Sqrt(1 + x * x);
        Near(new Vector3((float)(3 * x / n), 0, (float)(3 / n - 3)), Obj("TheWorld").transform.position);
        Assert.Equal(Quaternion.identity, Obj("TheWorld").transform.rotation);
        Assert.True(Get<WorlController>("TheWorld").enableTouchRotate);

        // Pressing AxisManip hides the control panel, and releasing it shows the panel again.
        Do("press AxisManip");
        Assert.Equal(0, Get<CanvasGroup>("ControlPanel").alpha);
        Do("release AxisManip");
        Assert.Equal(1, Get<CanvasGroup>("ControlPanel").alpha);
    }

    [Fact]
    public void ForceViewReachesTheStudent() {
        Lesson();
        Transform world = Obj("TheWorld").transform;
        world.localScale = Vector3.one * 2;
        // The teacher's own ForceView must leave the teacher's scale of 2 as it is.
        Do("click ForceView");
        Near(Vector3.one * 2, world.localScale);

        MakeStudent();
        // The student's forced view sets the world's scale, rotation and local position to exactly
        // the values sent.
        Player.GetComponent<PlayerWorldController>().CallCmdForceWorldView(Vector3.one * 3, Quaternion.Euler(0, 90, 0), new Vector3(1, 2, 3));
        Near(Vector3.one * 3, world.localScale);
        Near(new Vector3(1, 2, 3), world.localPosition);
        Assert.Equal(Quaternion.Euler(0, 90, 0), world.localRotation);
    }

    [Fact]
    public void ArOnAndOffAndTracking() {
        Lesson();
        // Surface is hidden before AR is switched on, so that the check after AR is switched off
        // shows it has been made visible again.
        Do("set Toggles/VisibilityToggle(Clone) off", "click AR");
        Assert.Equal("AR on", Text("ARInfo"));
        Assert.Equal("AR on", Text("ARLabel"));
        Assert.True(Get<VuforiaBehaviour>("Main Camera").enabled && Get<VideoBackgroundBehaviour>("Main Camera").enabled);
        Assert.Equal("ImageTarget", Obj("TheWorld").transform.parent.name);

        // A tracked target is expected to set the world to scale 0.5 and turn off the ground
        // plane, and losing the target turns the ground plane back on.
        Do("track ImageTarget TRACKED");
        Near(Vector3.one * 0.5f, Obj("TheWorld").transform.localScale);
        Assert.False(Get<WorlController>("TheWorld").allowGroundPlane);
        Do("track ImageTarget UNKNOWN");
        Assert.True(Get<WorlController>("TheWorld").allowGroundPlane);

        // Switching AR off detaches the world from the target, puts it back at the origin with
        // scale one, and puts the camera at height 3 looking straight down.
        Do("click AR");
        Assert.Equal("AR off", Text("ARInfo"));
        Assert.Null(Obj("TheWorld").transform.parent);
        Near(Vector3.zero, Obj("TheWorld").transform.position);
        Near(Vector3.one, Obj("TheWorld").transform.localScale);
        Near(new Vector3(0, 3, 0), Obj("Main Camera").transform.position);
        Near(Vector3.down, Obj("Main Camera").transform.forward);
        Assert.True(Shown("TheWorld/Earth/Surface"));

        Do("set OptionsToggle on", "set BackgroundAlpha 0.5");
        Assert.Equal(0.5f, Get<Renderer>("BackgroundPlane").sharedMaterial.GetFloat("_Transparency"));
    }

    [Fact]
    public void ResizeImageTargetsThroughTheServer() {
        Lesson();
        // The wait lets the size changes travel through the server before the widths are read.
        // ImageTarget's width becomes 2, yet its transform scale is expected to stay one.
        Do("set OptionsToggle on", "set TargetSize 2", "set PointerTargetSize 0.5", "wait 0.1");
        Assert.Equal(2, Get<ImageTargetBehaviour>("ImageTarget").Width);
        Assert.Equal(0.5f, Get<ImageTargetBehaviour>("ImageTarget2").Width);
        Assert.Equal(2, Get<ImageTargetSizeUpdater>("ImageTarget").imageTargetWidth);
        Near(Vector3.one, Obj("ImageTarget").transform.localScale);
        // SetWidth in the stub refuses while the data set is active, so exactly one data set must
        // be active again after the resize.
        Assert.Single(TrackerManager.Instance.GetTracker<ObjectTracker>().GetActiveDataSets());
    }

    [Fact]
    public void MarkerPointerShownOnAllWhileHeld() {
        Lesson();
        // Detecting ImageTarget2 is expected to give the player's connection client authority over
        // it, and UNKNOWN is expected to take that authority away and hide the pointer model.
        Do("click AR", "track ImageTarget2 DETECTED");
        var id = Get<UnityEngine.Networking.NetworkIdentity>("ImageTarget2");
        Assert.Same(Player.GetComponent<UnityEngine.Networking.NetworkIdentity>().connectionToClient, id.clientAuthorityOwner);
        Do("track ImageTarget2 TRACKED");
        Assert.True(Get<PointerInitialiser>("ImageTarget2").showPointer);
        Assert.True(Shown("PointerModel"));

        Do("track ImageTarget2 UNKNOWN");
        Assert.False(Shown("PointerModel"));
        Assert.False(Get<PointerInitialiser>("ImageTarget2").showPointer);
        Assert.Null(id.clientAuthorityOwner);
    }

    [Fact]
    public void PhonePointerAndLaser() {
        Lesson();
        // Switching AR on and then off again leaves the player at the camera's place, 0,3,0, and
        // makes the player the pointer.
        Do("click AR", "click AR");
        Near(new Vector3(0, 3, 0), Player.transform.position);
        Assert.Same(Player, Get<PlayerManager>("PlayerManager").GetPointer());
        Do("click Laser", "wait 0.1");
        LineRenderer line = Player.GetComponent<LineRenderer>();
        Assert.True(line.enabled);
        Assert.Equal(Color.red, line.sharedMaterial.color);
        // The laser is expected to start 0.05 below the player on z and to end at the world's
        // origin.
        Near(new Vector3(0, 3, -0.05f), line.GetPosition(0));
        Near(Vector3.zero, line.GetPosition(1));
        Do("click ShowLaser");
        Assert.False(line.enabled);
        Do("set OptionsToggle on", "set PointerSize 2");
        Near(Vector3.one * 2, Obj("PhoneModel").transform.localScale);
    }

    [Fact]
    public void StreamlinesFromTheCsv() {
        // on a device whose locale writes a decimal comma
        CultureInfo before = CultureInfo.CurrentCulture;
        // The scene loads under a culture that writes decimal commas. The culture is restored in
        // finally even if Lesson throws, so only the loading runs under it.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { Lesson(); } finally { CultureInfo.CurrentCulture = before; }
        Mesh mesh = Get<MeshFilter>("Magnetosphere").sharedMesh;
        Vector3[] v = mesh.vertices;
        Assert.Equal(14, v.Length);
        // The mesh has 14 vertices, and those at 0, 5 and 10 are expected to carry NaN x. All 14
        // are still drawn as one list of line indices.
        Assert.Equal(new[] { 0, 5, 10 }, Enumerable.Range(0, 14).Where(i => float.IsNaN(v[i].x)));
        Near(new Vector3(1.4f, -0.2f, 0.05f), v[2]);
        Assert.Equal(MeshTopology.Lines, mesh.topology);
        Assert.Equal(Enumerable.Range(0, 14), mesh.GetIndices(0));
        Assert.Equal(new Color(1, 1, 0), mesh.colors[5]);
        Near(new Vector3(1.7f, 0.9f, 0.5f), mesh.bounds.max);
    }

    [Fact]
    public void PanelsInfoAndStars() {
        Lesson();
        Do("set ControlModeToggle off");
        Assert.False(Obj("ControlPanel").activeSelf);
        Do("set ControlModeToggle on", "set OptionsToggle on");
        Assert.True(Obj("ControlPanel").activeSelf && Obj("OptionsPanel").activeSelf);
        // The top panel's text shows only while the top panel itself is hidden.
        Assert.False(Obj("TopPanelText").activeSelf);
        Do("set TopPanelToggle off");
        Assert.False(Obj("TopPanel").activeSelf);
        Assert.True(Obj("TopPanelText").activeSelf);
        Assert.Single(Obj("GUI_Infoscreen").GetComponentsInChildren<Text>());
        // The first normal of the star mesh is expected to point along +z.
        Near(Vector3.forward, Get<MeshFilter>("Stars").sharedMesh.normals[0]);
    }
}
