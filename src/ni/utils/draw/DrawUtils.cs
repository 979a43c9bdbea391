/*
 * Provides debug drawing helpers in three forms: GUI rectangles tinted from a shared white
 * texture, LineRenderer GameObjects created in the scene, and Debug.DrawLine or Gizmos wireframes
 * for the editor views. The GUI helpers use GUI coordinates with the origin at top-left, so
 * getScreenRect flips screen positions, whose origin is bottom-left, before building a Rect. Each
 * LineRenderer helper creates a new GameObject and returns its renderer; the caller owns that
 * object, and nothing here destroys it.
 */
using UnityEngine;

namespace ni.utils.draw {
    public static class DrawUtils {
        /// <summary>
        /// Lazily created 1x1 white texture shared by all drawScreenRect calls; GUI.color tints it
        /// to any colour.
        /// </summary>
        private static Texture2D _whiteTexture;
        public static Texture2D WhiteTexture {
            get {
                if (_whiteTexture == null) {
                    _whiteTexture = new Texture2D(1, 1);
                    _whiteTexture.SetPixel(0, 0, Color.white);
                    _whiteTexture.Apply();
                }
    
                return _whiteTexture;
            }
        }
    
        /// <summary>
        /// Unlike WhiteTexture, each call allocates its own 1x1 background texture, so styles share
        /// nothing.
        /// </summary>
        public static GUIStyle createStyle(Color textColor, Color backgroundColor) {
            Texture2D backTexture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            backTexture.SetPixel(0, 0, backgroundColor);
            backTexture.Apply();
            GUIStyle style = new GUIStyle {
                fontSize = 12,
                normal = new GUIStyleState {
                    textColor = textColor,
                    background = backTexture
                }
            };
            return style;
        }
    
        /// <summary>
        /// GUI.color is reset to white afterwards so later GUI drawing is not tinted.
        /// </summary>
        public static void drawScreenRect(Rect rect, Color color) {
            GUI.color = color;
            GUI.DrawTexture(rect, WhiteTexture);
            GUI.color = Color.white;
        }
    
        /// <summary>
        /// Top and bottom strips lie inside the rect, while the left and right strips sit just
        /// outside it. For Rect(10,10,100,50) with thickness 2: left x 8..10, right x 110..112, top
        /// y 10..12, bottom y 58..60.
        /// </summary>
        public static void drawScreenRectBorder(Rect rect, float thickness, Color color) {
            // Top
            drawScreenRect(new Rect(rect.xMin, rect.yMin, rect.width, thickness), color);
            // Left
            drawScreenRect(new Rect(rect.xMin - thickness, rect.yMin, thickness, rect.height), color);
            // Right
            drawScreenRect(new Rect(rect.xMax, rect.yMin, thickness, rect.height), color);
            // Bottom
            drawScreenRect(new Rect(rect.xMin, rect.yMax - thickness, rect.width, thickness), color);
        }
    
        /// <summary>
        /// Flips y by Screen.height into GUI space, then takes the component-wise min and max, so
        /// the corners may come in either order. With height 1080, points (100,900) and (300,700)
        /// become (100,180) and (300,380), giving x 100..300 and y 180..380.
        /// </summary>
        public static Rect getScreenRect(Vector3 screenPosition1, Vector3 screenPosition2) {
            screenPosition1.y = Screen.height - screenPosition1.y;
            screenPosition2.y = Screen.height - screenPosition2.y;
            Vector3 topLeft = Vector3.Min(screenPosition1, screenPosition2);
            Vector3 bottomRight = Vector3.Max(screenPosition1, screenPosition2);
            return Rect.MinMaxRect(topLeft.x, topLeft.y, bottomRight.x, bottomRight.y);
        }
    
        /// <summary>
        /// Two-point world-space line; it sets positions 0 and 1 only, relying on the
        /// LineRenderer's default of two positions.
        /// </summary>
        public static LineRenderer createLine(Vector3 beginPos, Vector3 endPos, float startWidth, float endWidth) {
            LineRenderer renderer = new GameObject("Line").AddComponent<LineRenderer>();
            renderer.startWidth = startWidth;
            renderer.endWidth = endWidth;
            renderer.SetPosition(0, beginPos);
            renderer.SetPosition(1, endPos);
            renderer.useWorldSpace = true;
            return renderer;
        }
    
        /// <summary>
        /// Uses 360 segments plus one extra point so the last point (360°) equals the first and
        /// closes the loop. Points lie in the local XZ plane: i = 0 gives (0,0,radius) and i = 90
        /// gives (radius,0,0). useWorldSpace is false, so the circle follows its GameObject's
        /// transform.
        /// </summary>
        public static LineRenderer createCircle(float radius, float lineWidth) {
            LineRenderer lineRenderer = new GameObject("Circle").AddComponent<LineRenderer>();
            int segments = 360;
            lineRenderer.useWorldSpace = false;
            lineRenderer.startWidth = lineWidth;
            lineRenderer.endWidth = lineWidth;
            lineRenderer.positionCount = segments + 1;
    
            int pointCount = segments + 1;
            Vector3[] points = new Vector3[pointCount];
            for (int i = 0; i < pointCount; ++i) {
                // degrees to radians and multiply by i
                float rad = Mathf.Deg2Rad * (i * 360f / segments);
                points[i] = new Vector3(Mathf.Sin(rad) * radius, 0, Mathf.Cos(rad) * radius);
            }
    
            lineRenderer.SetPositions(points);
            return lineRenderer;
        }
    
    
        /// <summary>
        /// Draws a short stroke along x, from pos - width/2 to pos + width, whose thickness is
        /// startWidth.
        /// </summary>
        public static LineRenderer createPoint(Vector3 pos, float startWidth) {
            LineRenderer renderer = new GameObject("Point").AddComponent<LineRenderer>();
            renderer.startWidth = startWidth;
            renderer.endWidth = startWidth;
            renderer.SetPosition(0, pos + new Vector3(-startWidth / 2, 0, 0));
            renderer.SetPosition(1, pos + new Vector3(startWidth, 0, 0));
            renderer.useWorldSpace = true;
            return renderer;
        }
    
        /// <summary>
        /// Thin wrapper over Debug.DrawRay; a duration of 0 shows the ray for one frame.
        /// </summary>
        public static void drawRay(Vector3 start, Vector3 dir, Color color = new Color(), float duration = 0.0f, bool depthTest = true) {
            Debug.DrawRay(start, dir, color, duration, depthTest);
        }
    
        /// <summary>
        /// Points 0-3 form the +z face and 4-7 the -z face, wound in the same order. The first four
        /// lines draw the +z face, the next four the -z face, and the last four join matching
        /// corners, for 12 edges.
        /// </summary>
        public static void drawCube(Vector3 position, Color color, Vector3 size, float duration = 0.0f) {
            Vector3 halfSize = size * 0.5f;
            
            Vector3[] points = {
                position + new Vector3(halfSize.x, halfSize.y, halfSize.z),
                position + new Vector3(-halfSize.x, halfSize.y, halfSize.z),
                position + new Vector3(-halfSize.x, -halfSize.y, halfSize.z),
                position + new Vector3(halfSize.x, -halfSize.y, halfSize.z),
                position + new Vector3(halfSize.x, halfSize.y, -halfSize.z),
                position + new Vector3(-halfSize.x, halfSize.y, -halfSize.z),
                position + new Vector3(-halfSize.x, -halfSize.y, -halfSize.z),
                position + new Vector3(halfSize.x, -halfSize.y, -halfSize.z)
            };
            Debug.DrawLine(points[0], points[1], color, duration);
            Debug.DrawLine(points[1], points[2], color, duration);
            Debug.DrawLine(points[2], points[3], color, duration);
            Debug.DrawLine(points[3], points[0], color, duration);
            Debug.DrawLine(points[4], points[5], color, duration);
            Debug.DrawLine(points[5], points[6], color, duration);
            Debug.DrawLine(points[6], points[7], color, duration);
            Debug.DrawLine(points[7], points[4], color, duration);
            Debug.DrawLine(points[0], points[4], color, duration);
            Debug.DrawLine(points[1], points[5], color, duration);
            Debug.DrawLine(points[2], points[6], color, duration);
            Debug.DrawLine(points[3], points[7], color, duration);
        }
    
        /// <summary>
        /// Converts the Rect's min corner and size to a centre in the z = 0 plane: Rect(0,0,4,2)
        /// becomes centre (2,1,0) and size (4,2,0).
        /// </summary>
        public static void drawRect(Rect rect, Color color, float duration = 0.0f) {
            Vector3 position = new Vector3(rect.x + rect.width / 2, rect.y + rect.height / 2, 0);
            Vector3 size = new Vector3(rect.width, rect.height, 0);
            drawRect(position, color, size, duration);
        }
    
        /// <summary>
        /// Draws the four edges around position ± half size; the half z is added to all four
        /// corners, so with size.z 0 the outline lies flat at position.z.
        /// </summary>
        public static void drawRect(Vector3 position, Color color, Vector3 size, float duration = 0.0f) {
            Vector3 halfSize = size * 0.5f;
            
            Vector3[] points = {
                position + new Vector3(halfSize.x, halfSize.y, halfSize.z),
                position + new Vector3(-halfSize.x, halfSize.y, halfSize.z),
                position + new Vector3(-halfSize.x, -halfSize.y, halfSize.z),
                position + new Vector3(halfSize.x, -halfSize.y, halfSize.z)
            };
            Debug.DrawLine(points[0], points[1], color, duration);
            Debug.DrawLine(points[1], points[2], color, duration);
            Debug.DrawLine(points[2], points[3], color, duration);
            Debug.DrawLine(points[3], points[0], color, duration);
        }
    
        /// <summary>
        /// Corner x values are position.x - bounds.min.x and position.x + bounds.max.x, and y
        /// values come likewise from min.y and max.y, all at z = 0. Lines join the corners in order
        /// to close the outline.
        /// </summary>
        public static void drawBounds(Vector3 position, Bounds bounds, Color color, float duration = 0.0f) {
            Vector3[] p = {
                new Vector3(position.x - bounds.min.x, position.y - bounds.min.y, 0),
                new Vector3(position.x - bounds.min.x, position.y + bounds.max.y, 0),
                new Vector3(position.x + bounds.max.x, position.y + bounds.max.y, 0),
                new Vector3(position.x + bounds.max.x, position.y - bounds.min.y, 0)
            };
            Debug.DrawLine(p[0], p[1], color, duration);
            Debug.DrawLine(p[1], p[2], color, duration);
            Debug.DrawLine(p[2], p[3], color, duration);
            Debug.DrawLine(p[3], p[0], color, duration);
        }
    
        /// <summary>
        /// Puts six tips at distance size along ±Y, ±X and ±Z. Three lines form the axis cross
        /// through pos. The other twelve join the up and down tips to the four side tips, and the
        /// forward and back tips to the right and left tips: an octahedron wireframe.
        /// </summary>
        public static void drawPoint(Vector3 pos, Color color, float size, float duration = 0.0f) {
            Vector3[] pts = {
                pos + Vector3.up * size,
                pos - Vector3.up * size,
                pos + Vector3.right * size,
                pos - Vector3.right * size,
                pos + Vector3.forward * size,
                pos - Vector3.forward * size
            };
    
            Debug.DrawLine(pts[0], pts[1], color, duration);
            Debug.DrawLine(pts[2], pts[3], color, duration);
            Debug.DrawLine(pts[4], pts[5], color, duration);
    
            Debug.DrawLine(pts[0], pts[2], color, duration);
            Debug.DrawLine(pts[0], pts[3], color, duration);
            Debug.DrawLine(pts[0], pts[4], color, duration);
            Debug.DrawLine(pts[0], pts[5], color, duration);
            
            Debug.DrawLine(pts[1], pts[2], color, duration);
            Debug.DrawLine(pts[1], pts[3], color, duration);
            Debug.DrawLine(pts[1], pts[4], color, duration);
            Debug.DrawLine(pts[1], pts[5], color, duration);
            
            Debug.DrawLine(pts[4], pts[2], color, duration);
            Debug.DrawLine(pts[4], pts[3], color, duration);
            
            Debug.DrawLine(pts[5], pts[2], color, duration);
            Debug.DrawLine(pts[5], pts[3], color, duration);
        }
    
        /// <summary>
        /// Gizmos draw only from a gizmo callback such as OnDrawGizmos; Gizmos.color stays set to
        /// color afterwards.
        /// </summary>
        public static void drawGizmoRect(Rect rect, Color color) {
            Gizmos.color = color;
            Gizmos.DrawLine(new Vector3(rect.xMin, rect.yMin, 0), new Vector3(rect.xMax, rect.yMin, 0));
            Gizmos.DrawLine(new Vector3(rect.xMax, rect.yMin, 0), new Vector3(rect.xMax, rect.yMax, 0));
            Gizmos.DrawLine(new Vector3(rect.xMax, rect.yMax, 0), new Vector3(rect.xMin, rect.yMax, 0));
            Gizmos.DrawLine(new Vector3(rect.xMin, rect.yMax, 0), new Vector3(rect.xMin, rect.yMin, 0));
        }
    }
}
