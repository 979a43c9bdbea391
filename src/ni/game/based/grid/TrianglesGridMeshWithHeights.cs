/*
 * Builds a triangular-lattice mesh of pointsX by pointsZ vertices, with heights read from a
 * row-major elevation array whose row width is dim. Rows are spaced by the equilateral triangle
 * height, and each odd row is shifted half a side, so every band between two rows holds
 * 2*(pointsX-1) triangles. The same Mesh is reused and cleared on each call, and its UVs stay
 * zero.
 */
using System;
using ni.utils.geometry;
using ni.utils.mesh;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ni.game.based.grid
{
	public class TrianglesGridMeshWithHeights
	{
	    public Mesh getMesh()
	    {
	        return myMesh;
	    }

	    public Vector2[] getUV()
	    {
	        return myUV;
	    }

	    public void buildMesh(int pointsX, int pointsZ, float triangleSideSize, int offsetX, int offsetY, float[] elevation, int dim)
	    {
	        var triangleHeight = TriangleGeometryUtil.calculateEquilateralTriangleHeight(triangleSideSize);
    
	        var dx = triangleSideSize / 2;
    
	        var amountPoints = pointsX * pointsZ;
	        var amountCellsX = pointsX - 1;
	        var amountCellsZ = (pointsZ - 1) * 2;
	        var amontTriangles = amountCellsX * amountCellsZ;
    
	        var vertices = new Vector3[amountPoints];
	        var normals = new Vector3[amountPoints];
	        var uvs = new Vector2[amountPoints];

	        var triangles = new int[amontTriangles * 3];

	        var vIndex = 0;
	        for (var z = 0; z < pointsZ; z++)
	        {
		        var offset = z % 2;
		        for (var x = 0; x < pointsX; x++)
		        {
			        var xPos = x * triangleSideSize + offset * dx;
			        var zPos = z * triangleHeight;
			        // Example: dim 100, offsetX 10, offsetY 5, z 0 and x 0 give index 510; the
			        // elevation is then scaled by 200 into Y.
			        var heightsIndex = (offsetY + z) * dim + offsetX + x;
			        vertices[vIndex] = new Vector3(xPos, (elevation[heightsIndex] * 200.0f), zPos);
			        vIndex++;
		        }
	        }
 
	        var tIndex = 0;
	        for (var z = 0; z < amountCellsZ; z++)
	        {
		        for (var x = 0; x < amountCellsX; x++, tIndex += 3)
		        {
					// Two triangle rows make up each band. Because shifted rows alternate, the
					// pattern repeats every four rows. Example: with pointsX 4, z 1 and x 0 give
					// vertices 1, 4 and 5.
					var cell = z % 4;
					switch (cell)
					{
						case 0:
						{
							var col = x;
							var row = z / 2;
							var bottomLeft = row * pointsX + col;
							triangles[tIndex] = bottomLeft;
							triangles[tIndex + 2] = bottomLeft + 1;
							triangles[tIndex + 1] = (row + 1) * pointsX + col;
							break;
						}
						case 1:
						{
							var col = x;
							var row = (z - 1) / 2 + 1;
							var topLeft = row * pointsX + col;
							triangles[tIndex] = (row - 1) * pointsX + col + 1;
							triangles[tIndex + 2] = topLeft + 1;
							triangles[tIndex + 1] = topLeft;
							break;
						}
						case 2:
						{
							var col = x;
							var row = z / 2 + 1;
							var topLeft = row * pointsX + col;
							triangles[tIndex] = (row - 1) * pointsX + col;
							triangles[tIndex + 2] = topLeft + 1;
							triangles[tIndex + 1] = topLeft;
							break;
						}
						case 3:
						{
							var col = x;
							var row = (z - 1) / 2 + 0;
							var bottomLeft = row * pointsX + col;
							triangles[tIndex] = bottomLeft;
							triangles[tIndex + 2] = bottomLeft + 1;
							triangles[tIndex + 1] = (row + 1) * pointsX + col + 1;
							break;
						}
					}
                }
		        
	        }
	        // The existing mesh is reused across rebuilds, and Clear drops its old arrays before
	        // the new ones are assigned.
	        if (myMesh == null)
	        {
		        myMesh = MeshUtils.getMesh();
	        }
	        myMesh.name = "grid.mesh";
    
	        myMesh.Clear();
	        myMesh.vertices = vertices;
	        myMesh.triangles = triangles;
	        myMesh.normals = normals;
	        myMesh.uv = uvs;
	        myUV = uvs;
	        myMesh.RecalculateNormals();
	    }

	    private Mesh myMesh;
	    private Vector2[] myUV;
    }
}
