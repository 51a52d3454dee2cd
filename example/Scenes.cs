// The lobby and lesson scenes, built in code as Unity would load them from scene files: names,
// components, the inspector's field values and UI events, placeholder art.
using System;
using System.IO;
using System.Linq;
using Prototype.NetworkLobby;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Vuforia;

namespace Example {
    /// <summary>
    /// Builds the lobby and lesson object trees and the prefabs the lesson uses, wiring each
    /// component's fields and UI events the way a scene file would.
    /// </summary>
    public static class Scenes {
        /// <summary>A new start of the program: the lobby shown, its first frame run.</summary>
        public static void Start() {
            // The engine is reset first, so a new start never sees objects from an earlier run.
            Engine.Reset();
            // The callback runs after the lobby is built: it finds the active InfoPanel and shows
            // a text and a Start button, and pressing the button loads the lesson and then starts
            // a host there.
            Engine.LoadScene(BuildLobby, () =>
                GameObject.Find("InfoPanel").GetComponent<LobbyInfoPanel>().Display(
                    "A teacher-led AR lesson. Start hosts the lesson.", "Start",
                    () => Engine.LoadScene(BuildLesson, () => NetworkManager.singleton.StartHost())));
            // One frame runs here, so the lobby is already shown when the first command is read.
            Engine.Step();
        }

        // ---- building blocks ----
        static GameObject Node(string name, Transform parent, params Type[] types) {
            // The types given are added as components when the object is made.
            var go = new GameObject(name, types);
            // Passing false keeps the local pose, so a new child sits at its parent's origin with
            // default rotation and scale.
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }
        static GameObject UI(string name, Transform parent, params Type[] types) {
            // RectTransform is put first so it is in place before any UI component that needs it
            // is added.
            return Node(name, parent, types.Prepend(typeof(RectTransform)).ToArray());
        }
        static Text Label(string name, Transform parent, string text) {
            Text t = UI(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }
        static Button ButtonNode(string name, Transform parent, params UnityAction[] onClick) {
            Button b = UI(name, parent).AddComponent<Button>();
            // Persistent listeners are used, as handlers set in the inspector would be.
            foreach (UnityAction a in onClick) b.onClick.AddPersistentListener(a);
            return b;
        }
        static Toggle ToggleNode(string name, Transform parent, bool isOn) {
            Toggle t = UI(name, parent).AddComponent<Toggle>();
            t.isOn = isOn;
            return t;
        }
        static Slider SliderNode(string name, Transform parent, float min, float max, float value, out Text valueText) {
            Slider s = UI(name, parent).AddComponent<Slider>();
            s.minValue = min;
            s.maxValue = max;
            s.value = value;
            // The value label is a child of the slider, named after it with "Value" appended, and
            // starts by showing the starting value.
            valueText = Label(name + "Value", s.transform, value.ToString());
            return s;
        }
        static void OnPointer(GameObject go, EventTriggerType type, UnityAction call) {
            // One EventTrigger is reused per object, so an object's down and up entries sit in the
            // same trigger list.
            EventTrigger trigger = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddPersistentListener(call);
            trigger.triggers.Add(entry);
        }
        static Mesh Quad() {
            var mesh = new Mesh { name = "Quad" };
            // Four corners of a unit square centred on the origin in the z=0 plane; the two
            // triangles use indices 0,2,1 and 2,3,1.
            mesh.vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) };
            mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
            // Every normal points to -z, toward the lesson camera placed at z=-3.
            mesh.normals = Enumerable.Repeat(Vector3.back, 4).ToArray();
            // Bounds are recalculated after the vertices are set, giving extents of 0.5, 0.5 and
            // 0.
            mesh.RecalculateBounds();
            return mesh;
        }
        static GameObject Model(string name, Transform parent) {
            GameObject go = Node(name, parent, typeof(MeshFilter), typeof(MeshRenderer));
            go.GetComponent<MeshFilter>().sharedMesh = Quad();
            // Each model gets its own Standard-shader material rather than a shared one.
            go.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            return go;
        }
        static GameObject Prefab(GameObject go) {
            // The same object is returned, so a builder can pass its result to Engine.MakePrefab
            // and return it in one call.
            Engine.MakePrefab(go);
            return go;
        }

        // ---- the lobby ----
        public static void BuildLobby() {
            GameObject globe = Model("LobbyGlobe", null);
            GameObject cam = Node("Main Camera", null, typeof(Camera));
            // The MainCamera tag is what lets Camera.main find this camera.
            cam.tag = "MainCamera";
            // The lobby camera control is given the globe as its target.
            cam.AddComponent<LobbyCameraControl>().target = globe;
            Node("EventSystemChecker", null, typeof(EventSystemChecker));

            Transform canvas = UI("LobbyCanvas", null, typeof(Canvas)).transform;
            GameObject info = UI("InfoPanel", canvas);
            // The panel's text, button and button label fields are filled from the nodes created
            // beneath it.
            LobbyInfoPanel panel = info.AddComponent<LobbyInfoPanel>();
            info.AddComponent<DraggablePanel>();
            panel.infoText = Label("InfoText", info.transform, "Info");
            panel.singleButton = ButtonNode("SingleButton", info.transform);
            panel.buttonText = Label("ButtonText", panel.singleButton.transform, "OK");

            GameObject countdown = UI("CountdownPanel", canvas);
            // The countdown panel starts hidden and gets an empty text label.
            countdown.SetActive(false);
            countdown.AddComponent<LobbyCountdownPanel>().UIText = Label("CountdownText", countdown.transform, "");
        }

        // ---- the lesson ----
        public static void BuildLesson() {
            // The lesson camera carries the Vuforia behaviours that show prints as enabled or
            // disabled.
            GameObject cam = Node("Main Camera", null, typeof(Camera), typeof(LessonCameraControl), typeof(VuforiaBehaviour),
                typeof(VideoBackgroundBehaviour), typeof(DefaultInitializationErrorHandler));
            cam.tag = "MainCamera";
            // The camera stands 3 units back on -z, looking at the origin where the world sits.
            cam.transform.position = new Vector3(0, 0, -3);
            cam.transform.LookAt(Vector3.zero);
            // One shader is shared: the transparency control gets it, and the background plane
            // under the camera gets a material made from it.
            Shader alphaShader = Shader.Find("Custom/VideoBackgroundTransparency");
            cam.AddComponent<ControlBackgroundTransparency>().alphaShader = alphaShader;
            GameObject background = Model("BackgroundPlane", cam.transform);
            background.GetComponent<MeshRenderer>().sharedMaterial = new Material(alphaShader);

            // The player prefab is built first so the NetworkManager can hold it as playerPrefab
            // when the host starts.
            GameObject player = BuildPlayer();
            Node("NetworkManager", null).AddComponent<NetworkManager>().playerPrefab = player;
            PlayerManager playerManager = Node("PlayerManager", null).AddComponent<PlayerManager>();
            RuntimeObjectManager objectManager = Node("RuntimeObjectManager", null).AddComponent<RuntimeObjectManager>();

            WorlController world = Node("TheWorld", null).AddComponent<WorlController>();
            // The worlds keep this order, Earth at index 0 and Mars at index 1.
            world.worldPrefabs = new[] { BuildEarth(), BuildMars() };
            world.playerManager = playerManager;
            world.objectManager = objectManager;

            // The world image target carries a NetworkIdentity and a size updater, like the
            // pointer target below.
            GameObject target = Node("ImageTarget", null, typeof(ImageTargetBehaviour), typeof(WorldTrackableEventHandler),
                typeof(TheWorldImagetargetInitialiser), typeof(ImageTargetSizeUpdater), typeof(NetworkIdentity));
            target.tag = "ImgTarget";
            target.GetComponent<ImageTargetBehaviour>().TrackableName = "ImageTarget";
            GameObject target2 = Node("ImageTarget2", null, typeof(ImageTargetBehaviour), typeof(PointerInitialiser),
                typeof(PointerTargetNetworkTransform), typeof(ImageTargetSizeUpdater), typeof(NetworkIdentity));
            target2.tag = "ImgTarget2";
            target2.GetComponent<ImageTargetBehaviour>().TrackableName = "ImageTarget2";
            // The pointer target, like the player, is set to local player authority.
            target2.GetComponent<NetworkIdentity>().localPlayerAuthority = true;
            // The pointer model gets a BoxCollider.
            Model("PointerModel", target2.transform).AddComponent<BoxCollider>();

            CoordinateAxisController axis = Node("CoordinateAxis", null).AddComponent<CoordinateAxisController>();
            // The axis models and labels are children of the axis object, each in X, Y, Z order.
            axis.axisCylinders = new[] { "XAxis", "YAxis", "ZAxis" }.Select(n => Model(n, axis.transform)).ToArray();
            axis.axisTexts = new[] { "X", "Y", "Z" }.Select(n => Label(n + "Text", axis.transform, n).gameObject).ToArray();
            Model("Stars", null).AddComponent<ReverseNormals>();
            Node("EventSystemChecker", null, typeof(EventSystemChecker));

            Transform canvas = UI("Canvas", null, typeof(Canvas)).transform;
            UI("GUI_Infoscreen", canvas);
            // The notification manager is wired into the world controller before its panel prefab
            // is set on it.
            world.notificationManager = UI("NotificationManager", canvas).AddComponent<NotificationManager>();
            world.notificationManager.panelPrefab = BuildNotificationPanel();
            // The teacher GUI is built before the panels, so it comes first among the canvas's
            // children.
            BuildTeacherGUI(canvas, world, objectManager);
            BuildPanels(canvas, world, playerManager);
        }

        static void BuildTeacherGUI(Transform canvas, WorlController world, RuntimeObjectManager objectManager) {
            GameObject gui = UI("TeacherGUI", canvas);
            // The world controller keeps a reference to the whole teacher GUI object.
            world.teacherGUI = gui;
            VisibilityToggleInterface toggles = gui.AddComponent<VisibilityToggleInterface>();
            toggles.container = UI("Toggles", gui.transform);
            // The toggle container creates its entries from the visibility toggle prefab.
            toggles.container.AddComponent<ControlContent>().compPrefab = BuildVisibilityToggle();

            GameObject addPanel = UI("AddWorldPanel", gui.transform);
            // The add-world panel starts hidden; its buttons call the panel controller's methods
            // directly.
            addPanel.SetActive(false);
            AddWorldPanelController adder = addPanel.AddComponent<AddWorldPanelController>();
            adder.objectManager = objectManager;
            adder.container = UI("WorldsToAdd", addPanel.transform);
            // The list area is 300 wide, matching the width of each world-to-add entry.
            adder.container.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 0);
            adder.worldToBeAddedPrefab = BuildWorldToAdd();
            ButtonNode("AddFile", addPanel.transform, adder.OnAddWorldComponentButtonPressed);
            ButtonNode("Done", addPanel.transform, adder.OnWorldSelectionFinishedPressed);
            ButtonNode("Cancel", addPanel.transform, adder.ExitAddWorldPanel);

            // The Dropdown is added when the node is made, so it exists before the controller that
            // uses it is added.
            GameObject dropdown = UI("WorldDropdown", gui.transform, typeof(Dropdown));
            WorldSelectDropdownController select = dropdown.AddComponent<WorldSelectDropdownController>();
            select.worldController = world;
            // The dropdown controller is linked both ways: it holds the world controller and the
            // add-world panel, and the world controller holds it back.
            select.worldPanel = adder;
            world.worldDropdown = select;
        }

        static void BuildPanels(Transform canvas, WorlController world, PlayerManager playerManager) {
            // The top panel toggle starts on; its label child reads "Show the top panel".
            Toggle topToggle = ToggleNode("TopPanelToggle", canvas, true);
            ToggleTopPanel top = topToggle.gameObject.AddComponent<ToggleTopPanel>();
            top.topPanel = UI("TopPanel", canvas);
            top.m_text = Label("TopPanelText", topToggle.transform, "Show the top panel");
            topToggle.onValueChanged.AddPersistentListener(top.OnTogglePressed);
            // The ARInfo label lives in the top panel and is later handed to the AR switch as its
            // info label.
            Text arInfo = Label("ARInfo", top.topPanel.transform, "");
            ButtonNode("ShowLaser", top.topPanel.transform, world.ShowLaserPointer);

            Toggle modeToggle = ToggleNode("ControlModeToggle", canvas, true);
            ToggleControlMode mode = modeToggle.gameObject.AddComponent<ToggleControlMode>();
            // The control panel has a CanvasGroup, so show prints its alpha.
            mode.ctrlPanel = UI("ControlPanel", canvas, typeof(CanvasGroup));
            modeToggle.onValueChanged.AddPersistentListener(mode.TogglePanel);
            Transform panel = mode.ctrlPanel.transform;

            Button next = ButtonNode("NextWorld", panel);
            // SwapWorlds sits on the NextWorld button itself, and its method becomes the click
            // listener.
            next.onClick.AddPersistentListener(next.gameObject.AddComponent<SwapWorlds>().NextWorld);
            // Each rotate button gets its direction in lower case, for example "left", and starts
            // rotating on pointer down and stops on pointer up, so the press and release commands
            // drive it rather than click.
            foreach (string dir in new[] { "Left", "Right", "Up", "Down" }) {
                GameObject b = ButtonNode("Rotate" + dir, panel).gameObject;
                RotationButtonBehaviour rot = b.AddComponent<RotationButtonBehaviour>();
                rot.direction = dir.ToLower();
                OnPointer(b, EventTriggerType.PointerDown, rot.StartRotation);
                OnPointer(b, EventTriggerType.PointerUp, rot.EndRotation);
            }
            ButtonNode("MoveWorld", panel).gameObject.AddComponent<AdjustWorldPosition>();
            GameObject axisManip = UI("AxisManip", panel);
            HideUIWhileRotating hide = axisManip.AddComponent<HideUIWhileRotating>();
            // Pressing the axis area hides the other UI under the control panel, and releasing it
            // shows them again.
            OnPointer(axisManip, EventTriggerType.PointerDown, hide.HideUISiblings);
            OnPointer(axisManip, EventTriggerType.PointerUp, hide.ShowUISiblings);
            ButtonNode("ForceView", panel, world.ForceView);
            ButtonNode("Laser", panel).gameObject.AddComponent<ToggleLaserButtonControl>().pm = playerManager;
            Button ar = ButtonNode("AR", panel);
            SwitchVuforiaOnOff vuforiaSwitch = ar.gameObject.AddComponent<SwitchVuforiaOnOff>();
            // The AR button's click calls SwitchOnOff, which is given both the top panel label and
            // a label on the button.
            ar.onClick.AddPersistentListener(vuforiaSwitch.SwitchOnOff);
            vuforiaSwitch.InfoLbl = arInfo;
            vuforiaSwitch.TeacherInfoLbl = Label("ARLabel", ar.transform, "");

            // The options toggle starts off, and its panel starts hidden to match.
            Toggle optToggle = ToggleNode("OptionsToggle", canvas, false);
            ToggleOptionsPanel options = optToggle.gameObject.AddComponent<ToggleOptionsPanel>();
            options.optPanel = UI("OptionsPanel", canvas);
            options.optPanel.SetActive(false);
            optToggle.onValueChanged.AddPersistentListener(options.TogglePanel);
            Transform opt = options.optPanel.transform;
            // The resize initialiser is given the slider objects as they are built below.
            ResizeTargetInitialiser resize = options.optPanel.AddComponent<ResizeTargetInitialiser>();

            // The size sliders run from 0.1 to 5 and start at 1; each update call is added after
            // the text call, so on a change the label updates first.
            Slider worldSize = SliderNode("WorldSize", opt, 0.1f, 5, 1, out Text worldSizeText);
            WorldSizeSlider wss = worldSize.gameObject.AddComponent<WorldSizeSlider>();
            wss.sizeText = worldSizeText;
            worldSize.onValueChanged.AddPersistentListener(wss.UpdateText);
            worldSize.onValueChanged.AddPersistentListener(wss.UpdateWorldScale);

            Slider pointerSize = SliderNode("PointerSize", opt, 0.1f, 5, 1, out Text pointerSizeText);
            PointerSizeSlider pss = pointerSize.gameObject.AddComponent<PointerSizeSlider>();
            pss.sizeText = pointerSizeText;
            pointerSize.onValueChanged.AddPersistentListener(pss.UpdateText);
            pointerSize.onValueChanged.AddPersistentListener(pss.UpdatePointerScale);
            resize.pointerSlider = pointerSize.gameObject;

            // The first pass builds TargetSize for image target 1, the second PointerTargetSize
            // for image target 2; both are given the player manager object.
            for (int num = 1; num <= 2; num++) {
                Slider s = SliderNode(num == 1 ? "TargetSize" : "PointerTargetSize", opt, 0.1f, 5, 1, out Text sizeText);
                TargetSliderUpdater tsu = s.gameObject.AddComponent<TargetSliderUpdater>();
                tsu.sizeText = sizeText;
                tsu.imgTargNum = num;
                tsu.playerManager = playerManager.gameObject;
                s.onValueChanged.AddPersistentListener(tsu.UpdateText);
                if (num == 1) resize.targetImageSlider = s.gameObject; else resize.pointerImageSlider = s.gameObject;
            }

            // The background alpha runs from 0 to 1 and starts at 0.2.
            Slider alpha = SliderNode("BackgroundAlpha", opt, 0, 1, 0.2f, out Text alphaText);
            BackgroundAlphaSlider bas = alpha.gameObject.AddComponent<BackgroundAlphaSlider>();
            bas.text = alphaText;
            alpha.onValueChanged.AddPersistentListener(bas.ChangeBackgroundAlpha);
        }

        // ---- prefabs ----
        static GameObject BuildInfoText() {
            return Prefab(UI("InfoText", null, typeof(Text)));
        }

        /// <summary>
        /// Each world gets its own InfoText prefab and its info string.
        /// </summary>
        static GameObject World(string name, string infostr) {
            GameObject world = Node(name, null);
            infotext info = world.AddComponent<infotext>();
            info.textPrefab = BuildInfoText();
            info.infostr = infostr;
            return world;
        }

        static GameObject BuildEarth() {
            GameObject earth = World("Earth", "Earth: the third planet, with its magnetosphere");
            Model("Surface", earth.transform);
            Model("Atmosphere", earth.transform);
            LineReader lines = Node("Magnetosphere", earth.transform).AddComponent<LineReader>();
            // The CSV must be embedded in the assembly under exactly this name; a missing resource
            // gives null, and the StreamReader constructor then throws.
            using (var csv = new StreamReader(typeof(Scenes).Assembly.GetManifestResourceStream("magnetosphere.csv")))
                lines.linefile = new TextAsset(csv.ReadToEnd());
            // The colour map is a 256 by 1 texture, and the line scale is set to 10.
            lines.colormapTex = new Texture2D(256, 1);
            lines.scale = 10;
            return Prefab(earth);
        }

        static GameObject BuildMars() {
            GameObject mars = World("Mars", "Mars: the fourth planet, with its moon Phobos");
            Model("Surface", mars.transform);
            // Phobos sits 1.5 units along x from the centre of Mars.
            Model("Phobos", mars.transform).transform.localPosition = new Vector3(1.5f, 0, 0);
            return Prefab(mars);
        }

        static GameObject BuildVisibilityToggle() {
            // The visibility toggle prefab starts on and carries a "Part" label that the component
            // holds as its name field.
            Toggle toggle = ToggleNode("VisibilityToggle", null, true);
            ToggleComponentVisibility tcv = toggle.gameObject.AddComponent<ToggleComponentVisibility>();
            tcv.compName = Label("Label", toggle.transform, "Part");
            toggle.onValueChanged.AddPersistentListener(tcv.ComponentToggled);
            return Prefab(toggle.gameObject);
        }

        static GameObject BuildNotificationPanel() {
            GameObject go = UI("NotificationPanel", null);
            NotificationPanel panel = go.AddComponent<NotificationPanel>();
            panel.titleText = Label("Title", go.transform, "Title");
            panel.descriptionText = Label("Description", go.transform, "Description");
            panel.closeButton = ButtonNode("Close", go.transform);
            panel.actionButton = ButtonNode("Action", go.transform);
            // The action button's label is a child of the button; the panel keeps no field for it.
            Label("ActionText", panel.actionButton.transform, "Action");
            return Prefab(go);
        }

        static GameObject BuildWorldToAdd() {
            GameObject go = UI("WorldToAdd", null);
            // Each entry is 300 by 30, with a caption and an empty value label for both the file
            // path and the world name.
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 30);
            Label("PathLabel", go.transform, "File");
            Label("Path", go.transform, "");
            Label("NameLabel", go.transform, "World");
            Label("Name", go.transform, "");
            return Prefab(go);
        }

        static GameObject BuildPlayer() {
            // The player prefab carries the network, world, authority and pointer controllers,
            // tagged Pointer, with a phone model as its child.
            GameObject player = Node("Player", null, typeof(NetworkIdentity), typeof(PlayerNetworkController),
                typeof(PlayerWorldController), typeof(AuthorityController), typeof(PhonePointerController));
            player.tag = "Pointer";
            // Local player authority lets the owning client's copy of the player act on it, such
            // as sending its commands.
            player.GetComponent<NetworkIdentity>().localPlayerAuthority = true;
            Model("PhoneModel", player.transform);
            return Prefab(player);
        }
    }
}
