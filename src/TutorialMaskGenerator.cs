/*
 * Builds a 12 by 12 vertex grid mesh on the object's MeshFilter. Interior vertices are spaced by
 * Constants.CELL_SIZE from a fixed start point, and the outer ring is pushed out to the edges of a
 * rectangle derived from nativeResolution. GenerateMesh fills the vertex and UV lists in the same
 * column-major order. AddTriangles then adds two triangles for every cell not excluded by Ignore
 * or IgnoreRects, which leaves holes in the mask. The same mesh is then assigned to a
 * MeshCollider, or any existing collider is removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class TutorialMaskGenerator : MonoBehaviour
{
    private const int X_LENGTH = 12;
    private const int Y_LENGTH = 12;

    private MeshFilter _meshFilter;
    private MeshRenderer _meshRenderer;

    [SerializeField]
    private Vector2 nativeResolution = new Vector2(640, 960);

    [SerializeField]
    private Rect[] IgnoreRects;

    [SerializeField]
    private bool _generateCollider;

    /// <summary>
    /// Cells to leave out, compared with shifted cell indices in AddTriangles; GenerateMesh creates
    /// it empty when it is null.
    /// </summary>
    public List<ItemCoords> Ignore;


    public void GenerateMesh(bool visible)
    {
        _meshFilter = GetComponent<MeshFilter>();
        _meshRenderer = GetComponent<MeshRenderer>();

        if (Ignore == null)
        {
            Ignore = new List<ItemCoords>();
        }

        // The 0.5 and 2 cancel, so with the default 640 by 960 this is (-640, 960, 0): the corner
        // that border vertices snap to, mirrored for the other sides.
        Vector3 screenSize = new Vector3(-nativeResolution.x, nativeResolution.y) * 0.5f * 2;
        
        Vector3 fieldStart = new Vector3();

        // Top-left position of the interior grid; each further column moves right and each row
        // moves down by CELL_SIZE.
        fieldStart.x = -385;
        fieldStart.y = 385;

        Mesh mesh = new Mesh();

        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> triangles = new List<int>();

        bool upperUv = false;
        bool rightUv = false;
        // The vertex index is i * Y_LENGTH + j, column by column. AddTriangles computes indices
        // with X_LENGTH, which matches only while both lengths are equal.
        for (int i = 0; i < X_LENGTH; i++)
        {
            for (int j = 0; j < Y_LENGTH; j++)
            {
                uvs.Add(CalculateUv(i, j, ref upperUv, ref rightUv));
                vertices.Add(CalculateVertex(i, j, fieldStart, screenSize));
            }
        }
        AddTriangles(triangles);
                
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uvs.ToArray();

        this._meshFilter.mesh = mesh;

        // The new mesh becomes the collider shape, reusing an existing MeshCollider when there is
        // one; without _generateCollider any existing collider is destroyed at once.
        if (_generateCollider)
        {
            MeshCollider collider = GetComponent<MeshCollider>();
            if (collider == null)
            {
                collider = gameObject.AddComponent<MeshCollider>();
            }
            collider.sharedMesh = mesh;
        }
        else
        {
            MeshCollider existingCollider = GetComponent<MeshCollider>();
            if(existingCollider != null)
                DestroyImmediate(existingCollider);
        }
    }

    /// <summary>
    /// Interior vertices come from fieldStart plus CELL_SIZE steps, while the first and last row
    /// and column move to the rectangle edges given by upperLeft, which receives screenSize. With
    /// the defaults, i=0, j=0 gives (-640, 960); i=11, j=5 gives (640, 385 - 5 * CELL_SIZE); and
    /// i=4, j=11 gives (-385 + 4 * CELL_SIZE, -960).
    /// </summary>
    private Vector3 CalculateVertex(int i, int j, Vector3 fieldStart, Vector3 upperLeft)
    {
        Vector3 vertex = Vector3.zero;

        Vector3 cellVertex = new Vector3(fieldStart.x + Constants.CELL_SIZE * i, fieldStart.y - Constants.CELL_SIZE * j);

        vertex = cellVertex;

        if (j == 0)
        {
            if (i == 0)
            {
                vertex = new Vector3(upperLeft.x, upperLeft.y, upperLeft.z);
            }
            else
            {
                if (i == X_LENGTH - 1)
                {
                    vertex = new Vector3(-upperLeft.x, upperLeft.y, upperLeft.z);
                }
                else
                {
                    vertex = new Vector3(cellVertex.x, upperLeft.y, upperLeft.z);
                }
            }
        }
        else
        {
            if (i == 0)
            {
                if (j == Y_LENGTH - 1)
                {
                    vertex = new Vector3(upperLeft.x, -upperLeft.y, upperLeft.z);
                }
                else if (j != 0)
                {
                    vertex = new Vector3(upperLeft.x, cellVertex.y);
                }
            }
            else
            {
                if (j == Y_LENGTH - 1)
                {
                    if (i == X_LENGTH - 1)
                    {
                        vertex = new Vector3(-upperLeft.x, -upperLeft.y);
                    }
                    else
                    {
                        vertex = new Vector3(cellVertex.x, -upperLeft.y);
                    }
                }
                else if (i == X_LENGTH - 1)
                {
                    vertex = new Vector3(-upperLeft.x, cellVertex.y);
                }
            }
        }

        return vertex;
    }

    /// <summary>
    /// upperUv flips on every call, and rightUv flips on every call that starts with upperUv true.
    /// Four calls in a row therefore give (0.198, 0.578), (0.243, 0.610), (0.243, 0.578), (0.198,
    /// 0.610). Each column makes 12 calls, a multiple of four, so every column starts the cycle
    /// again.
    /// </summary>
    private Vector2 CalculateUv(int i, int j, ref bool upperUv, ref bool rightUv)
    {
        float x = 0, y = 0;

        if (upperUv)
        {
            y = 0.610f;
            rightUv = !rightUv;
        }
        else
        {
            y = 0.578f;
        }

        if (rightUv)
        {
            x = 0.243f;
        }
        else
        {
            x = 0.198f;
        }

        upperUv = !upperUv;

        return new Vector2(x, y);
    }

    /// <summary>
    /// Walks the 11 by 11 cells. Cell (x, y) uses vertices a = x * 12 + y, a + 1, a + 12 and a + 13
    /// and becomes the triangles (a+1, a, a+12) and (a+12, a+13, a+1); for example, cell (0, 0)
    /// gives 1, 0, 12 and 12, 13, 1.
    /// </summary>
    private void AddTriangles(List<int> triangles)
    {
        int xCount = X_LENGTH - 1;
        int yCount = Y_LENGTH - 1;

        for (int x = 0; x < xCount; x++)
        {
            for (int y = 0; y < yCount; y++)
            {
                bool ignored = false;
                foreach (var item in Ignore)
                {
                    //приходится вычитать единицу, потому что костыли
                    //на самом деле единицу добавлять нужно на реальном меше ( 12 на 12 ) и это смещает координаты
                    if(item.I == x - 1 && item.J == y - 1)
                    {
                        ignored = true;
                        break;
                    }
                }

                // IgnoreRects are tested with the same shifted point (x - 1, y - 1), and unlike
                // the Ignore loop this one does not stop at the first match. The array must not be
                // null, or the foreach throws.
                foreach (var rect in IgnoreRects)
                {
                    if(rect.Contains(new Vector2(x - 1 , y - 1)))
                    {
                        ignored = true;
                    }
                }

                if (!ignored)
                {
                    triangles.Add(x * X_LENGTH + 1 + y);
                    triangles.Add(x * X_LENGTH + y);
                    triangles.Add(x * X_LENGTH + X_LENGTH + y);

                    triangles.Add(x * X_LENGTH + X_LENGTH + y);
                    triangles.Add(x * X_LENGTH + X_LENGTH + 1 + y);
                    triangles.Add(x * X_LENGTH + 1 + y);
                }

            }
        }        
    }
}
