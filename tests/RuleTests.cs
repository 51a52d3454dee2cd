/*
 * Checks the program's rules, branches and error paths, either through a fresh engine scene or by
 * driving the lesson scene with typed commands and calling components directly. Assertions read
 * scene objects, mesh data, UI text and the captured console log. Streamlines builds a LineReader
 * from CSV rows and a four-pixel colour map for the two mesh tests. Every other test starts from
 * Lobby or Lesson. Tests run one at a time because the engine is global.
 */
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Vuforia;
using Xunit;
using static Play;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests {
    /// <summary>
    /// Column order every CSV row must follow: three point coordinates, the seed id, then three
    /// cell-average components.
    /// </summary>
    const string Header = "\"Points:0\",\"Points:1\",\"Points:2\",\"SeedIds\",\"cellBAverage:0\",\"cellBAverage:1\",\"cellBAverage:2\"\n";

    /// <summary>
    /// Resets the engine so no earlier scene leaks in, then fills the reader's fields inside the
    /// scene-load callback; the single Step lets it process the file before the caller reads the
    /// mesh.
    /// </summary>
    static LineReader Streamlines(string rows, bool invert, params double[] bounds) {
        Engine.Reset();
        LineReader reader = null;
        var map = new Texture2D(4, 2);
        // Row 1 of the map carries red 0, 1/3, 2/3 and 1 across its four pixels, so each expected
        // red value names the pixel that was picked.
        for (int i = 0; i < 4; i++) map.SetPixel(i, 1, new Color(i / 3f, 0, 0));
        Engine.LoadScene(() => {
            reader = new GameObject("Lines").AddComponent<LineReader>();
            reader.linefile = new TextAsset(Header + rows);
            reader.colormapTex = map;
            reader.invertColors = invert;
            reader.cBounds = bounds.ToList();
        });
        Engine.Step();
        return reader;
    }

    [Fact]
    public void LineReaderSeparatesSeedsAndMapsColoursWithinFixedOrDataBounds() {
        // Three points that share seed 3, with cell averages (0,0,0), (3,4,0) and (6,8,0).
        const string rows = "1,0,0,3,0,0,0\n2,0,0,3,3,4,0\n3,0,0,3,6,8,0\n";
        Mesh fixedMesh = Streamlines(rows, true, 0, 20).GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(5, fixedMesh.vertexCount);
        // The second of the five vertices has a NaN x.
        Assert.True(float.IsNaN(fixedMesh.vertices[1].x));
        Assert.Equal(new[] { 1f, 1f, 0f, 0f, 0f }, fixedMesh.colors.Select(c => c.g));
        Assert.Equal(new[] { 1f, 1f, 2f / 3f }, fixedMesh.colors.Skip(2).Select(c => c.r));

        // Without bounds the colour range comes from the data, and without inversion the reds come
        // out in the opposite order.
        Mesh dataMesh = Streamlines(rows, false).GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(new[] { 0f, 2f / 3f, 1f }, dataMesh.colors.Skip(2).Select(c => c.r));
    }

    [Fact]
    public void LineReaderSplitsOver65535VerticesIntoChildMeshes() {
        var rows = new StringBuilder();
        // One point per row, so 70000 rows produce more vertices than a mesh with 16-bit indices
        // can address.
        for (int i = 0; i < 70000; i++) rows.Append(i).Append(",0,0,0,1,0,0\n");
        LineMesh lines = Streamlines(rows.ToString(), false).GetComponent<LineMesh>();
        // The first child is capped at 65535 vertices and the remaining 4466 go to a second child,
        // which keeps a colour per vertex and hangs under the LineMesh.
        Assert.Equal(new[] { 65535, 4466 }, lines.children.Select(c => c.GetComponent<MeshFilter>().sharedMesh.vertexCount));
        Assert.Equal(4466, lines.children[1].GetComponent<MeshFilter>().sharedMesh.colors.Length);
        Assert.Same(lines.transform, lines.children[1].transform.parent);
    }

    [Fact]
    public void WorldsAreFoundByExactOrContainedNameAndMadeWhenMissing() {
        Lesson();
        WorlController wc = Get<WorlController>("TheWorld");
        // "ear" is contained in "Earth", so Moon becomes Earth's fourth child at index 3.
        wc.AddNewWorldComponent(new GameObject("Moon"), "ear");
        Assert.Equal("Moon", Obj("TheWorld/Earth").transform.GetChild(3).name);
        // No world matches "Saturn(2)", so a world named Saturn is made; the wait lets the
        // dropdown and toggles refresh.
        wc.AddNewWorldComponent(new GameObject("Ring"), "Saturn(2)");
        Do("wait 0.1");
        Assert.Equal(new[] { "Earth", "Mars", "Saturn", "ADD WORLD" }, Get<UnityEngine.UI.Dropdown>("WorldDropdown").options.Select(o => o.text));
        Assert.False(Obj("TheWorld/Saturn").activeSelf);
        Assert.Equal(4, Obj("Toggles").transform.childCount);
        // Stepping goes Earth, Mars, Saturn, and a third step wraps back to Earth.
        Do("click NextWorld", "click NextWorld");
        Assert.True(Obj("TheWorld/Saturn/Ring").activeInHierarchy);
        Do("click NextWorld");
        Assert.True(Obj("TheWorld/Earth").activeSelf);
    }

    [Fact]
    public void AMissingPartShowsOneNotificationAtATimeAndCloses() {
        Lesson();
        WorlController wc = Get<WorlController>("TheWorld");
        // Index 4 is out of range, so it only logs an error and shows no panel.
        wc.ToggleWorldComponentVisibility(false, 4);
        Assert.Contains("Error: WorldCompIndex out of bounds", Log.ToString());
        Assert.Null(Obj("NotificationPanel(Clone)"));
        wc.ToggleWorldComponentVisibility(false, 3);
        // A repeated miss while a panel is open adds no second panel.
        wc.ToggleWorldComponentVisibility(false, 3);
        Do("wait 0.1");
        Assert.Single(Obj("NotificationManager").GetComponentsInChildren<NotificationPanel>());
        Do("click Close");
        Assert.Null(Obj("NotificationPanel(Clone)"));
        // Once the panel is closed, the next miss opens a new one.
        wc.ToggleWorldComponentVisibility(false, 3);
        Assert.NotNull(Obj("NotificationPanel(Clone)"));
    }

    [Fact]
    public void PinchAndWheelStayWithinTheZoomLimits() {
        Lesson();
        WorlController wc = Get<WorlController>("TheWorld");
        wc.ScaleWorld(Vector3.one * 4.995f);
        // Scrolling up from 4.995 stops at the upper limit of 5, and one step down lands on 4.99.
        Do("scroll 1");
        Near(Vector3.one * 5, wc.transform.localScale);
        Do("scroll -1");
        Near(Vector3.one * 4.99f, wc.transform.localScale);
        wc.ScaleWorld(Vector3.one * 0.15f);
        // The fingers go from 200 apart to 20 apart, which would shrink 0.15 below the 0.1 floor.
        Do("touch 300 300 500 300", "touch 390 300 410 300", "touch end");
        Near(Vector3.one * 0.1f, wc.transform.localScale);
    }

    [Fact]
    public void BackgroundAlphaOutsideZeroToOneIsOne() {
        Lesson();
        var bg = Get<ControlBackgroundTransparency>("Main Camera");
        bg.ChangeBackgroundAlpha(1.5f);
        Assert.Equal(1f, Get<Renderer>("BackgroundPlane").sharedMaterial.GetFloat("_Transparency"));
        bg.ChangeBackgroundAlpha(0.3f);
        // A negative value resets to 1 instead of keeping the earlier 0.3.
        bg.ChangeBackgroundAlpha(-0.5f);
        Assert.Equal(1f, Get<Renderer>("BackgroundPlane").sharedMaterial.GetFloat("_Transparency"));
    }

    [Fact]
    public void WithoutACameraArIsNotPossibleAndNothingSwitches() {
        Lobby();
        // Empty before the lesson starts, so the AR check fails from the outset.
        WebCamTexture.devices = new WebCamDevice[0];
        Do("click SingleButton", "wait 0.2");
        Assert.Equal("AR not possible", Text("ARInfo"));
        Assert.Equal("AR not possible", Text("ARLabel"));
        Assert.Null(TrackerManager.Instance.GetTracker<ObjectTracker>());
        // Clicking AR then changes nothing: the world stays under ImageTarget and the Vuforia
        // camera stays enabled.
        Do("click AR");
        Assert.Equal("AR not possible", Text("ARInfo"));
        Assert.Equal("ImageTarget", Obj("TheWorld").transform.parent.name);
        Assert.True(Get<VuforiaBehaviour>("Main Camera").enabled);

        // With no alpha material, the call only logs a warning.
        Get<ControlBackgroundTransparency>("Main Camera").ChangeBackgroundAlpha(0.5f);
        Assert.Contains("Warning: alphamaterial is null", Log.ToString());
    }

    [Fact]
    public void PointerLostFromAnotherStatusIsHiddenOnlyHere() {
        Lesson();
        Do("click AR", "track ImageTarget2 DETECTED", "track ImageTarget2 TRACKED", "track ImageTarget2 EXTENDED_TRACKED");
        Assert.True(Shown("PointerModel"));
        // UNKNOWN after extended tracking hides the model, but showPointer and the client
        // authority stay in place.
        Do("track ImageTarget2 UNKNOWN");
        Assert.False(Shown("PointerModel"));
        Assert.True(Get<PointerInitialiser>("ImageTarget2").showPointer);
        Assert.NotNull(Get<NetworkIdentity>("ImageTarget2").clientAuthorityOwner);
    }

    [Fact]
    public void AuthorityAskedAgainBySameOwnerStaysAndIsGivenBack() {
        Lesson();
        var ac = Player.GetComponent<AuthorityController>();
        var id = Get<NetworkIdentity>("ImageTarget2");
        ac.RequestAuthority(id.gameObject);
        // A second request by the same owner logs "Same" and keeps that owner.
        ac.RequestAuthority(id.gameObject);
        Assert.Contains("Same", Log.ToString());
        Assert.Same(Player.GetComponent<NetworkIdentity>().connectionToClient, id.clientAuthorityOwner);
        ac.TellPointerFree();
        Assert.Null(id.clientAuthorityOwner);
    }

    [Fact]
    public void ResizeWithoutASessionSetsTheTargetAtOnce() {
        Lesson();
        // With no local player there is no session, so the resize takes effect at once and the
        // scale stays at one.
        Get<PlayerManager>("PlayerManager").localPlayer = null;
        Get<ImageTargetSizeUpdater>("ImageTarget").ResizeImageTarget(3);
        Assert.Equal(3, Get<ImageTargetBehaviour>("ImageTarget").Width);
        Near(Vector3.one, Obj("ImageTarget").transform.localScale);
    }

    [Fact]
    public void NewWorldNamesTakeTheLowestFreeNumber() {
        Lesson();
        var rom = Get<RuntimeObjectManager>("RuntimeObjectManager");
        // A taken name gets the lowest free number, "(copy)" is dropped, and a free name is kept
        // as it is.
        Assert.Equal("Earth1", rom.GetParentWorldName("Earth"));
        Assert.Equal("Mars1", rom.GetParentWorldName("Mars(copy)"));
        Assert.Equal("Venus", rom.GetParentWorldName("Venus"));
        rom.CreateObjectFromDAE(Data("parts.dae"));
        // Loading the same file twice makes parts and then parts1, so parts2 is next.
        rom.CreateObjectFromDAE(Data("parts.dae"));
        Assert.Equal(new[] { "Earth", "Mars", "parts", "parts1" }, Get<WorlController>("TheWorld").GetWorldNames());
        Assert.Equal("parts2", rom.GetParentWorldName("parts"));

        // An empty answer from the chooser makes CreateCollada add nothing, so Earth keeps its
        // three children.
        Choose("");
        rom.CreateCollada();
        Assert.Equal(3, Obj("TheWorld/Earth").transform.childCount);
    }
}
