/*
 * Each frame, in the editor and in play, draws a debug outline of the track using the first
 * position point's pose and the TrackData scale. A blue rectangle marks a start box. A red centre
 * line runs through it, and red lines join the position points in order. For looped tracks, a
 * closing line joins the box's far edge to the last point.
 */
using System;
using UnityEngine;
[Serializable]
[ExecuteInEditMode]
public class InEngineRender : MonoBehaviour
{
    private TrackData td;
    public bool DebugMode = false;

    public virtual void Update()
    {
        // The manager is looked up every frame. Drawing is skipped if it or its TrackData is
        // absent.
        if ((((GameObject.Find("Track Manager") != null)) && ((((TrackData) GameObject.Find("Track Manager").GetComponent(typeof(TrackData))) != null))))
        {
            this.td = (TrackData) GameObject.Find("Track Manager").GetComponent(typeof(TrackData));
            // Any exception, such as an empty or null PositionPoints, is swallowed, so nothing
            // more is drawn that frame.
            try
            {
                Quaternion TrackRot = this.td.PositionPoints[0].rep.transform.rotation;
                Vector3 start = this.td.PositionPoints[0].rep.transform.position;
                // Each end of the box's near edge lies 2.25 × Scale along the forward axis. With
                // Scale 2 that is 4.5 units each way, 9 wide.
                Vector3 TopLeft = (start + ((((TrackRot * Vector3.forward) * (this.td.Scale * 1.5f)) * 1.5f) * -1));
                Vector3 TopRight = (start + ((((TrackRot * Vector3.forward) * (this.td.Scale * 1.5f)) * 1.5f) * 1));
                // The box extends 13 × Scale along the first point's right axis.
                Vector3 BottRight = (TopRight + (((TrackRot * Vector3.right) * this.td.Scale) * 13));
                Vector3 BottLeft = (TopLeft + (((TrackRot * Vector3.right) * this.td.Scale) * 13));
                Debug.DrawLine(TopLeft, TopRight, Color.blue);
                Debug.DrawLine(TopRight, BottRight, Color.blue);
                Debug.DrawLine(BottRight, BottLeft, Color.blue);
                Debug.DrawLine(BottLeft, TopLeft, Color.blue);
                Debug.DrawLine(((TopLeft + TopRight) / 2), ((BottRight + BottLeft) / 2), Color.red);
                if (this.td.PositionPoints != null && this.td.PositionPoints.Length >= 2)
                {
                    // Starting at 1, the first segment begins at the start edge's midpoint instead
                    // of point 0.
                    for (var i = 1; i < this.td.PositionPoints.Length; i++)
                    {
                        if ((i == 1))
                        {
                            Debug.DrawLine(((TopLeft + TopRight) / 2), this.td.PositionPoints[1].rep.position, Color.red);
                        }
                        else
                        {
                            if (this.td.PositionPoints[i] != null && this.td.PositionPoints[i - 1] != null)
                            {
                                Debug.DrawLine(this.td.PositionPoints[i].rep.position, this.td.PositionPoints[i - 1].rep.position, Color.red);
                            } 
                            
                        } 
                        
                        // For looped tracks, the far edge's midpoint is joined to the last point.
                        // This check sits inside the loop, so the line is drawn on each pass.
                        if (this.td.PositionPoints[this.td.PositionPoints.Length - 1] != null && this.td.LoopedTrack)
                        {
                            Debug.DrawLine(((BottRight + BottLeft) / 2), this.td.PositionPoints[this.td.PositionPoints.Length - 1].rep.position, Color.red);
                        } 
                        
                    }

                } 
                
            }
            catch (Exception)
            {
            }

        } 
        
    }
}
