/*
 * Builds a filled polygon mesh from an ordered list of point transforms. When a WireframeShader is
 * attached, it hides that mesh and has the wireframe component bake an outline instead. Start runs
 * StartFunction, which finds the wireframe component before the first Draw. Draw projects each
 * point onto the chosen plane, triangulates the 2D shape and builds the mesh from the original 3D
 * positions.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class ElectronicFenceDrawer : MonoBehaviour
{
    //绘制内容材质球
    public Material material;

    //绘制的2d平面的轴向
    public PlaneAxis PlaneDirect = PlaneAxis.Up;

    //绘制形状的顶点列表
    public List<Transform> vertices;

    // Start is called before the first frame update
    void Start()
    {
        StartFunction();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void StartFunction()
    {
        // On objects without a WireframeShader, wf stays null, so every call on those objects
        // draws again.
        if (wf == null)
        {
            if (gameObject.GetComponent<WireframeShader>())
            {
                wf = gameObject.GetComponent<WireframeShader>();
            }

            Draw();

            // Reads the parent's name, so the object needs a parent.
            Debug.Log(gameObject.transform.parent.name + ": StartDraw");

            if (gameObject.GetComponent<WireframeShader>())
            {
                // The filled mesh is still built but hidden, leaving only the wireframe visible.
                // wf is enabled only after Draw, so the first Draw sees it disabled and
                // initialises it.
                gameObject.GetComponent<MeshRenderer>().enabled = false;

                wf.enabled = true;
            }
        }
    }

    [ContextMenu("Draw")]
    /// <summary>
    /// 材质绘制
    /// </summary>
    public void Draw()
    {
        // Building the mesh depends on a generator-wide switch; while it is off, only the
        // wireframe steps below run.
        if (ElectronicFenceGenerator.Instance.UseMeshBasePlane)
        {
            Vector2[] vertices2D = new Vector2[vertices.Count];
            Vector3[] vertices3D = new Vector3[vertices.Count];

            for (var i = 0; i < vertices.Count; i++)
            {
                var v = vertices[i].localPosition;

                // The plane choice drops one axis: Up keeps x and z, Front keeps x and y, Left
                // keeps y and z. Example: (1, 2, 3) projects to (1, 3) for Up.
                switch (PlaneDirect)
                {
                    case PlaneAxis.Up:
                        vertices2D[i] = new Vector2(v.x, v.z);
                        break;
                    case PlaneAxis.Front:
                        vertices2D[i] = new Vector2(v.x, v.y);
                        break;
                    case PlaneAxis.Left:
                        vertices2D[i] = new Vector2(v.y, v.z);
                        break;
                    default:
                        break;
                }
                // The 2D and 3D arrays share vertex order, so the indices from the 2D
                // triangulation address the 3D vertices directly.
                vertices3D[i] = v;
            }

            //三角盖顶
            Triangulator tr = new Triangulator(vertices2D);
            int[] indices = tr.Triangulate();

            Mesh msh = new Mesh();
            msh.vertices = vertices3D;
            msh.triangles = indices;
            // UVs are the projected coordinates themselves, so a texture repeats once per local
            // unit.
            msh.uv = vertices2D;
            msh.RecalculateNormals();

            //绘制
            if (mRenderer == null)
            {
                mRenderer = gameObject.GetOrAddComponent<MeshRenderer>();
            }
            mRenderer.material = material;

            if (mFilter == null)
            {
                mFilter = gameObject.GetOrAddComponent<MeshFilter>();
            }
            mFilter.mesh = msh;
        }

        //WireframeShader脚本修改材质实现线框的绘制
        if (wf != null && !wf.enabled && wf.wireframeObject == null)
        {
            wf.StartFunction();
        }

        // Baking is skipped during the first second after the level loads and until StartFunction
        // has found the WireframeShader; fewer than 3 vertices hides the wireframe.
        if (wf != null && Time.timeSinceLevelLoad >= 1f)
        {
            if (vertices.Count >= 3)
            {
                wf.wireframeObject.SetActive(true);
                wf.bakeMesh();
            }
            else
            {
                wf.wireframeObject.SetActive(false);
            }
        }
    }

    public enum PlaneAxis
    {
        Up,
        Front,
        Left
    }
    private MeshRenderer mRenderer; //当前物体绘制时候用到的MeshRenderer组件
    private MeshFilter mFilter; //当前物体绘制时候用到的MeshFilter组件
    private WireframeShader wf; //当前物体绘制时候用到的WireframeShader组件
}
