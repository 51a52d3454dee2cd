// Stand-in for Vuforia (namespace Vuforia) and its camera device. Not Vuforia: there is no camera
// image and no tracker; the stand-in camera device initialises on the frame after it is asked to,
// keeps one data set with the scene's image targets, and tracking statuses are reported by the
// start (TrackableBehaviour.ReportStatus) in the camera's place.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vuforia {
    static class StandIn {
        static StandIn() {
            Engine.resetting += () => {
                VuforiaRuntime.instance = null;
                VuforiaARController.instance = null;
                TrackerManager.instance = null;
                CameraDevice.instance = null;
                TrackableBehaviour.all.Clear();
            };
        }
        internal static void Hook() { }
    }

    public class VuforiaRuntime {
        internal static VuforiaRuntime instance;
        public static VuforiaRuntime Instance { get { StandIn.Hook(); return instance ??= new VuforiaRuntime(); } }
        int requestedFrame = -1;
        bool initialised;

        public void InitVuforia() { if (requestedFrame < 0) requestedFrame = Time.frameCount; }

        /// <summary>True from the frame after InitVuforia, when a camera device exists.</summary>
        public bool HasInitialized {
            get {
                if (!initialised && requestedFrame >= 0 && Time.frameCount > requestedFrame && WebCamTexture.devices.Length > 0) {
                    initialised = true;
                    TrackerManager.Instance.tracker = new ObjectTracker(new DataSet(TrackableBehaviour.all.OfType<ImageTargetBehaviour>()));
                    VuforiaARController.Instance.OnStarted();
                }
                return initialised;
            }
        }
    }

    public class VuforiaARController {
        internal static VuforiaARController instance;
        public static VuforiaARController Instance { get { StandIn.Hook(); return instance ??= new VuforiaARController(); } }
        Action started;
        bool hasStarted;

        public void RegisterVuforiaStartedCallback(Action callback) {
            if (hasStarted) callback(); else started += callback;
        }
        public void UnregisterVuforiaStartedCallback(Action callback) { started -= callback; }
        internal void OnStarted() { hasStarted = true; Engine.Safe(started); }
    }

    public class VuforiaBehaviour : MonoBehaviour {
        public static VuforiaBehaviour Instance { get; private set; }
        void Awake() { Instance = this; }
    }

    public class VideoBackgroundBehaviour : MonoBehaviour { }

    public class DefaultInitializationErrorHandler : MonoBehaviour { }

    public class CameraDevice {
        internal static CameraDevice instance;
        public static CameraDevice Instance { get { StandIn.Hook(); return instance ??= new CameraDevice(); } }
        public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO, FOCUS_MODE_INFINITY, FOCUS_MODE_MACRO }

        /// <summary>The stand-in camera device takes any focus mode once Vuforia has initialised.</summary>
        public bool SetFocusMode(FocusMode mode) { return VuforiaRuntime.Instance.HasInitialized; }
    }

    public class Tracker { }

    public class ObjectTracker : Tracker {
        readonly DataSet dataSet;
        internal ObjectTracker(DataSet dataSet) { this.dataSet = dataSet; }
        public IEnumerable<DataSet> GetActiveDataSets() { return dataSet.active ? new[] { dataSet } : new DataSet[0]; }
        public bool ActivateDataSet(DataSet ds) { ds.active = true; return true; }
        public bool DeactivateDataSet(DataSet ds) { ds.active = false; return true; }
    }

    public class DataSet {
        readonly List<Trackable> trackables;
        internal bool active = true;
        internal DataSet(IEnumerable<ImageTargetBehaviour> targets) {
            trackables = targets.Select(t => t.Trackable).ToList();
            foreach (ImageTargetBehaviour t in targets) t.dataSet = this;
        }
        public bool Contains(Trackable trackable) { return trackables.Contains(trackable); }
    }

    public class TrackerManager {
        internal static TrackerManager instance;
        public static TrackerManager Instance { get { StandIn.Hook(); return instance ??= new TrackerManager(); } }
        internal Tracker tracker;

        /// <summary>Null until Vuforia has initialised.</summary>
        public T GetTracker<T>() where T : Tracker {
            return VuforiaRuntime.Instance.HasInitialized ? tracker as T : null;
        }
    }

    public interface Trackable {
        string Name { get; }
    }

    class ImageTarget : Trackable {
        public string Name { get; set; }
    }

    public interface ITrackableEventHandler {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour {
        public enum Status { UNKNOWN, DETECTED, TRACKED, EXTENDED_TRACKED }
        internal static readonly List<TrackableBehaviour> all = new List<TrackableBehaviour>();

        [SerializeField] string mTrackableName = "";
        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
        ImageTarget trackable;

        public string TrackableName { get => mTrackableName; set => mTrackableName = value; }
        public Trackable Trackable => trackable ??= new ImageTarget { Name = mTrackableName };
        public Status CurrentStatus { get; private set; } = Status.UNKNOWN;

        void Awake() { StandIn.Hook(); all.Add(this); }
        void OnDestroy() { all.Remove(this); }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { handlers.Add(handler); }
        public bool UnregisterTrackableEventHandler(ITrackableEventHandler handler) { return handlers.Remove(handler); }

        /// <summary>The camera reports a new status: every registered handler hears of the change.</summary>
        public void ReportStatus(Status newStatus) {
            Status previous = CurrentStatus;
            CurrentStatus = newStatus;
            foreach (ITrackableEventHandler h in handlers.ToList()) Engine.Safe(() => h.OnTrackableStateChanged(previous, newStatus));
        }
    }

    public class ImageTargetBehaviour : TrackableBehaviour {
        [SerializeField] float mWidth = 1f;
        internal DataSet dataSet;

        public float Width => mWidth;

        /// <summary>Takes a new width only while the target's data set is deactivated; the target's transform is scaled to it.</summary>
        public bool SetWidth(float width) {
            if (dataSet != null && dataSet.active) {
                Debug.LogError("ImageTargetBehaviour.SetWidth: deactivate the data set of " + TrackableName + " first");
                return false;
            }
            mWidth = width;
            transform.localScale = Vector3.one * width;
            return true;
        }
    }
}

/// <summary>Vuforia's default handler: found enables the renderers, colliders and canvases under the target; lost disables them.</summary>
public class DefaultTrackableEventHandler : MonoBehaviour, Vuforia.ITrackableEventHandler {
    protected Vuforia.TrackableBehaviour mTrackableBehaviour;

    protected virtual void Start() {
        mTrackableBehaviour = GetComponent<Vuforia.TrackableBehaviour>();
        if (mTrackableBehaviour) mTrackableBehaviour.RegisterTrackableEventHandler(this);
    }

    public void OnTrackableStateChanged(Vuforia.TrackableBehaviour.Status previousStatus, Vuforia.TrackableBehaviour.Status newStatus) {
        if (newStatus == Vuforia.TrackableBehaviour.Status.UNKNOWN) OnTrackingLost();
        else OnTrackingFound();
    }

    protected virtual void OnTrackingFound() { SetShown(true); }
    protected virtual void OnTrackingLost() { SetShown(false); }

    void SetShown(bool shown) {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true)) r.enabled = shown;
        foreach (Collider c in GetComponentsInChildren<Collider>(true)) c.enabled = shown;
        foreach (Canvas c in GetComponentsInChildren<Canvas>(true)) c.enabled = shown;
    }
}
