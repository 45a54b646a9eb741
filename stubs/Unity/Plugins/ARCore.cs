// Stand-in for the GoogleARCore device plugin: the session's status (the host's setting), the
// detected planes of the host's room, and ray casts from the AR camera through a screen point onto
// those planes giving the hit pose and plane.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoogleARCore
{
    public enum SessionStatus { None = 0, Initializing = 1, Tracking = 100, LostTracking = 101, FatalError = 200, ErrorPermissionNotGranted = 202 }
    public enum TrackingState { Tracking, Paused, Stopped }
    public enum DetectedPlaneType { HorizontalUpwardFacing, HorizontalDownwardFacing, Vertical }
    public enum TrackableHitFlags { None = 0, PlaneWithinPolygon = 1, FeaturePoint = 16, Default = PlaneWithinPolygon | FeaturePoint }

    public static class SessionStatusExtensions
    {
        public static bool IsError(this SessionStatus status) { return (int)status >= 200; }
    }

    public struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;
        public Pose(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
    }

    public abstract class Trackable
    {
        public TrackingState TrackingState { get { return TrackingState.Tracking; } }
    }

    public class FeaturePoint : Trackable { }

    /// <summary>A plane of the room: a point on it, its orientation (its up is the plane's normal) and kind.</summary>
    public class DetectedPlane : Trackable
    {
        public Pose CenterPose;
        public DetectedPlaneType PlaneType;
        public DetectedPlane(Pose centerPose, DetectedPlaneType type) { CenterPose = centerPose; PlaneType = type; }
    }

    public struct TrackableHit
    {
        public Pose Pose;
        public float Distance;
        public Trackable Trackable;
    }

    public static class Session
    {
        public static SessionStatus Status = SessionStatus.Tracking;
        /// <summary>The room the device sees, set by the host.</summary>
        public static List<DetectedPlane> planes = new List<DetectedPlane>();

        public static void GetTrackables<T>(List<T> trackables) where T : Trackable
        {
            trackables.Clear();
            trackables.AddRange(planes.OfType<T>());
        }
    }

    public static class Frame
    {
        /// <summary>The nearest plane in front of the AR camera through the screen point.</summary>
        public static bool Raycast(float x, float y, TrackableHitFlags filter, out TrackableHit hit)
        {
            hit = new TrackableHit { Distance = float.MaxValue };
            if (Camera.main == null) return false;
            Ray ray = Camera.main.ScreenPointToRay(new Vector3(x, y, 0));
            foreach (DetectedPlane p in Session.planes)
            {
                Vector3 n = p.CenterPose.rotation * Vector3.up;
                float d = Vector3.Dot(ray.direction, n);
                if (Mathf.Abs(d) < 1e-6f) continue;
                float t = Vector3.Dot(p.CenterPose.position - ray.origin, n) / d;
                if (t > 0 && t < hit.Distance) hit = new TrackableHit { Pose = new Pose(ray.GetPoint(t), p.CenterPose.rotation), Distance = t, Trackable = p };
            }
            return hit.Trackable != null;
        }
    }

    public static class AndroidPermissionsManager
    {
        public static void RequestPermission(string permissionName) { }
    }
}
