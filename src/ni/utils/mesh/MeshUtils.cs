/*
 * Makes Unity meshes through one set that counts each mesh until it is freed, so getMeshCount
 * gives the meshes made here and not yet freed. createPlaneMesh puts a centred rectangle on the
 * object's MeshFilter, adding a filter and renderer where missing, and frees it with the object;
 * createCircleMesh returns a disc whose caller must free it.
 */
using System.Collections.Generic;
using ni.game.based;
using UnityEngine;

namespace ni.utils.mesh
{
    /// <summary>
    ///     Meshes made for scene objects (counted until freed): an empty one, a plane, a circle.
    /// </summary>
    public static class MeshUtils
    {
        private static readonly HashSet<Mesh> myMeshes = new HashSet<Mesh>();

        public static Mesh getMesh()
        {
            var mesh = new Mesh();
            myMeshes.Add(mesh);
            return mesh;
        }

        public static void freeMesh(Mesh mesh)
        {
            // Remove gives false for null, unknown or already freed meshes, so Destroy runs once
            // per mesh.
            if (mesh != null && myMeshes.Remove(mesh))
            {
                Object.Destroy(mesh);
            }
        }

        public static int getMeshCount()
        {
            return myMeshes.Count;
        }

        /// <summary>Gives the object a width by height rectangle around its origin, drawn by a mesh renderer.</summary>
        public static void createPlaneMesh(BaseObject baseObject, float width, float height)
        {
            Mesh mesh = getMesh();
            // Half sizes centre the rectangle on the origin: width 4 and height 2 give corners
            // from (-2, -1) to (2, 1).
            float x = width / 2f;
            float y = height / 2f;
            mesh.vertices = new[] { new Vector3(-x, -y, 0f), new Vector3(-x, y, 0f), new Vector3(x, y, 0f), new Vector3(x, -y, 0f) };
            mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
            // Both triangles run clockwise seen from negative z, the side Unity draws as front.
            mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
            mesh.RecalculateBounds();
            MeshFilter meshFilter = baseObject.GetComponent<MeshFilter>();
            if (meshFilter == null)
            {
                meshFilter = baseObject.gameObject.AddComponent<MeshFilter>();
            }
            meshFilter.mesh = mesh;
            if (baseObject.GetComponent<MeshRenderer>() == null)
            {
                baseObject.gameObject.AddComponent<MeshRenderer>();
            }
            // The mesh is freed, and uncounted, together with the object.
            baseObject.addDestroyHandler(() => freeMesh(mesh));
        }

        /// <summary>A disc of the radius made of the given number of segments around its centre.</summary>
        public static Mesh createCircleMesh(int segments, float radius)
        {
            Mesh mesh = getMesh();
            var vertices = new Vector3[segments + 1];
            var uv = new Vector2[segments + 1];
            // Segments below zero throw here, after getMesh has already counted the mesh; zero
            // gives a mesh of the centre alone.
            var triangles = new int[segments * 3];
            uv[0] = new Vector2(0.5f, 0.5f);
            for (int i = 0; i < segments; i++)
            {
                // Vertex 0 stays at the centre; with 4 segments the rim vertices 1 to 4 lie at
                // angles 0, π/2, π and 3π/2.
                float angle = 2f * Mathf.PI * i / segments;
                vertices[i + 1] = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0f);
                uv[i + 1] = new Vector2(0.5f + Mathf.Cos(angle) * 0.5f, 0.5f + Mathf.Sin(angle) * 0.5f);
                triangles[i * 3] = 0;
                // Each triangle is centre, next rim vertex, this one; the modulo closes the fan,
                // so with 4 segments the last is (0, 1, 4).
                triangles[i * 3 + 1] = (i + 1) % segments + 1;
                triangles[i * 3 + 2] = i + 1;
            }
            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
