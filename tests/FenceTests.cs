// J11 electronic fences: drawn in the Region panel (M + left clicks on the fence plane or the point
// cloud), edited, kept on the region server (RegionsPeer on loopback) and rebuilt from it in a new scene.
using System;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using BestHTTP.Examples.Websockets;
using Michsky.UI.Shift;
using Peers;
using RTEditor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using zalvitix.box;

public class FenceTests : IDisposable
{
    /// <summary>
    /// Constructed with 0; the port it really listens on is read back through server.Port, which
    /// Start hands to the scene so that this test's fence lists go to this server only.
    /// </summary>
    readonly RegionsPeer server = new RegionsPeer(0);

    static ElectronicFenceGenerator Generator => ElectronicFenceGenerator.Instance;

    /// <summary>
    /// Four corners of a 4 by 4 square on the y = 0 plane, centred on (4,0,4), in outline order so
    /// each point neighbours the next; Draw aims the camera at that centre.
    /// </summary>
    static readonly Vector3[] Square = { new Vector3(2, 0, 2), new Vector3(6, 0, 2), new Vector3(6, 0, 6), new Vector3(2, 0, 6) };

    public void Dispose()
    {
        Engine.Reset();
        server.Dispose();
    }

    /// <summary>The program with its web source on the region server, the Region panel opened.</summary>
    void Start()
    {
        // The record IP and port settings point the program's web source at this test's loopback
        // server, whose port is only known at run time.
        Scene.Start(false, "IsStandalone=1", "Edition=2", "Language=1", "O_IPLock=1", "O_PortLock=1",
            "O_RecordIP=127.0.0.1", "O_RecordPort=" + server.Port);
        // Scene.Until returns false if the connection never comes up, and the assertion turns that
        // into a failure instead of a hang.
        Assert.True(Scene.Until(() => WebConnection.Instance.connected));
        Click("RegionTab");
        // The fence mesh is baked only after the first second.
        Scene.Frames(40);
    }

    static void Click(string name)
    {
        Transform canvas = SceneBuilder.Objects["ShiftCanvas"].transform;
        // A button sits either directly under the canvas or under RegionPanel; Transform.Find
        // returns null on a miss, so ?? falls back to the panel path.
        Transform t = canvas.Find(name) ?? canvas.Find("RegionPanel/" + name);
        // Invoking onClick directly runs the button's handlers in this call, with no pointer event
        // or frame needed.
        t.GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>
    /// AnimateSwitch on the returned switch flips it as a user click would, so calling it twice
    /// restores the first state.
    /// </summary>
    static SwitchManager Switch(string name) =>
        SceneBuilder.Objects["RegionPanel"].transform.Find(name).GetComponent<SwitchManager>();

    /// <summary>Holds M, left-clicks each point where the camera shows it, releases M.</summary>
    static void Draw(params Vector3[] points)
    {
        Input.SetKey(KeyCode.M, true);
        // One frame with M held lets the program enter drawing mode before the first click.
        Scene.Frames(1);
        // While M is held the view stays put; it looks down on the ground where the fences go.
        Camera.main.transform.position = new Vector3(4, 20, -10);
        Camera.main.transform.LookAt(new Vector3(4, 0, 4));
        foreach (Vector3 p in points)
        {
            // Moves the mouse to the screen pixel where the camera shows the world point, so the
            // click lands on that spot.
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(p));
            Input.SetMouseButton(0, true);
            // Press and release each get their own frame, so every point is seen as one whole
            // click.
            Scene.Frames(1);
            Input.SetMouseButton(0, false);
            Scene.Frames(1);
        }
        // Releasing M and letting one frame pass ends drawing; with no points given, Draw only
        // presses and releases M.
        Input.SetKey(KeyCode.M, false);
        Scene.Frames(1);
    }

    static void Rename(string name)
    {
        Generator.UI_ReNameElectronicFence.text = name;
        // Setting text does not raise onEndEdit, so the event is fired by hand, as when the user
        // leaves the field.
        Generator.UI_ReNameElectronicFence.onEndEdit.Invoke(name);
    }

    /// <summary>
    /// Keeps the server's stored order, so Near checks the order of the points as well as their
    /// positions.
    /// </summary>
    static Vector3[] Points(WebRegion region) => region.Points.Select(p => new Vector3(p.X, p.Y, p.Z)).ToArray();

    /// <summary>
    /// World positions of the fence's active point objects, in list order.
    /// </summary>
    static Vector3[] Points(ElectronicFenceGenerator._ElectronicFenceSystem fence) =>
        fence.EFPointActiceNow.Select(p => p.transform.position).ToArray();

    static void Near(Vector3[] expected, Vector3[] actual)
    {
        // Compares lengths first, then each pair by index within 0.01 units; for example (2,0,2)
        // against (2,0,2.005) passes, and a failure names the index and both vectors.
        Assert.Equal(expected.Length, actual.Length);
        for (int i = 0; i < expected.Length; i++)
        {
            Assert.True(Vector3.Distance(expected[i], actual[i]) < 0.01f, i + ": " + expected[i] + " != " + actual[i]);
        }
    }

    /// <summary>Waits for the server to receive another list and returns its fences.</summary>
    WebRegion[] NextList(int received)
    {
        // received is the count read before the action; the wait ends once the server has taken at
        // least one more list, and the newest fences are returned.
        Assert.True(Scene.Until(() => server.Received > received), "the server received no fence list");
        return server.Regions.Regions.ToArray();
    }

    [Fact]
    public void FenceDrawnAndRenamedIsKeptOnTheServerAndRebuilt()
    {
        Start();
        Click("AddFence");
        Draw(Square);
        // Drawing ends with the first list, taking the server count from 0 to 1; the rename then
        // sends a second list.
        WebRegion[] drawn = NextList(0);
        Rename("Yard");
        WebRegion[] renamed = NextList(server.Received);

        Near(Square, Points(drawn.Single()));
        // The drawn outline is filled with two triangles, whose five edges make the wireframe.
        ElectronicFenceDrawer drawer = Generator.CurrentEditingEFS.ElectronicFenceDrawer;
        // Four outline points fill as two triangles, giving 6 indices.
        Assert.Equal(6, drawer.GetComponent<MeshFilter>().mesh.triangles.Length);
        // Wireframe lines use two indices each: four sides plus the shared diagonal give 5 edges,
        // so 10 indices.
        Assert.Equal(10, drawer.GetComponent<WireframeShader>().wireframeObject.GetComponent<MeshFilter>().sharedMesh.GetIndices(0).Length);
        // Fence names travel to the server as UTF-8 bytes.
        Assert.Equal("Yard", System.Text.Encoding.UTF8.GetString(renamed.Single().Name));
        Near(Square, Points(renamed.Single()));

        // The new scene starts without fences, so any fence it shows must be rebuilt from the list
        // the server kept.
        Scene.Restart();
        Assert.True(Scene.Until(() => Generator.ElectronicFenceSystem.Count == 1));
        ElectronicFenceGenerator._ElectronicFenceSystem fence = Generator.ElectronicFenceSystem[0];
        Assert.Equal("Yard", fence.ElectronicFenceInfo.text);
        Assert.Equal("Yard", Generator.UI_ReNameElectronicFence.text);
        Near(Square, Points(fence));
        // The label under point 3 shows its index and its position to one decimal: Square[3] is
        // (2,0,6), giving "3 (2.0,0.0,6.0)".
        Assert.Equal("3 (2.0,0.0,6.0)", fence.EFPointActiceNow[3].transform.GetChild(0).GetChild(0).GetComponent<TMPro.TextMeshPro>().text);
        Assert.Equal(6, fence.ElectronicFenceDrawer.GetComponent<MeshFilter>().mesh.triangles.Length);
    }

    /// <summary>Another region server, holding the fence list that another client sent it.</summary>
    static RegionsPeer Holding(WebRegions regions)
    {
        // The list is sent here by a raw websocket client, not by the program, so the server holds
        // it before the program ever connects.
        RegionsPeer server = new RegionsPeer(0);
        using (ClientWebSocket seed = new ClientWebSocket())
        using (MemoryStream list = new MemoryStream())
        {
            // Serializes the whole WebRegions message with protobuf into memory, so it can go out
            // as one binary frame.
            ProtoBuf.Serializer.Serialize(list, regions);
            seed.ConnectAsync(new Uri("ws://127.0.0.1:" + server.Port + "/"), CancellationToken.None).Wait();
            seed.SendAsync(list.ToArray(), WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
            // Waits up to 5000 ms for exactly one received list; the socket is then disposed,
            // while the server keeps the list.
            Assert.True(SpinWait.SpinUntil(() => server.Received == 1, 5000));
        }
        return server;
    }

    [Fact]
    public void TypedPortMovesTheWebSourceToThatServerAndItsFences()
    {
        WebRegion gate = new WebRegion { Name = System.Text.Encoding.UTF8.GetBytes("Gate") };
        // The same square, copied point by point into the server's point records.
        gate.Points.AddRange(Square.Select(p => new PointXYZ { X = p.x, Y = p.y, Z = p.z }));
        using RegionsPeer other = Holding(new WebRegions { Regions = { gate } });
        Start();
        // The program's own server holds no list, so no fence exists yet.
        Assert.Empty(Generator.ElectronicFenceSystem);

        // Typing another port moves the web source, and the fences held by that server should then
        // be built in the scene.
        Scene.Type(GlobalRef.Instance.ZalvitixPortInputField, other.Port.ToString());

        Assert.True(Scene.Until(() => Generator.ElectronicFenceSystem.Count == 1, 3));
        Assert.Equal("Gate", Generator.ElectronicFenceSystem[0].ElectronicFenceInfo.text);
        Near(Square, Points(Generator.ElectronicFenceSystem[0]));
    }

    [Fact]
    public void PointCloudModePutsPointsOnTheShownPoints()
    {
        Start();
        Vector3[] shown = { new Vector3(3, 1, 3), new Vector3(5, 2, 3), new Vector3(4, 0.5f, 5) };
        PointMeshInfo cloud = MeshesManager.Instance.GetPointInfo(0, 0);
        // Capacity is ensured before Count is set and the positions are copied, so Positions can
        // hold all three points.
        cloud.EnsureCapacity(shown.Length);
        cloud.Count = shown.Length;
        shown.CopyTo(cloud.Positions, 0);
        // Applying the buffer shows the three points in the cloud the clicks can hit.
        MeshesManager.Instance.ApplyPointInfo(cloud, shown.Length);

        Switch("PointCloudModeSwitch").AnimateSwitch();
        Click("AddFence");
        Draw(shown);
        // The fence points must equal the shown points, including their heights of 1, 2 and 0.5
        // off the ground plane.
        Near(shown, Points(Generator.CurrentEditingEFS));
    }

    [Fact]
    public void DeletedLastPointStaysDeletedOnTheServer()
    {
        Start();
        Click("AddFence");
        Draw(Square);
        NextList(0);

        Click("DeleteLastPoint");
        // Deleting sends the second list, taking the server count from 1 to 2; it holds only the
        // first three corners.
        Near(Square.Take(3).ToArray(), Points(NextList(1).Single()));
        // Pressing M again re-sends the fence: the deleted point is not among it.
        Draw();
        Near(Square.Take(3).ToArray(), Points(NextList(2).Single()));
        // The fence in the scene also keeps three points after M is pressed again.
        Assert.Equal(3, Generator.CurrentEditingEFS.EFPointActiceNow.Count);
    }

    [Fact]
    public void DeletingTheSelectedFenceRemovesItFromTheServer()
    {
        Start();
        Click("AddFence");
        // The two fences share corners 1 and 2: the first holds corners 0 to 2, the second corners
        // 1 to 3.
        Draw(Square.Take(3).ToArray());
        Click("AddFence");
        Draw(Square.Skip(1).ToArray());
        // NextList(1) waits for the second fence's list; the rename below applies to that fence,
        // which is the one being edited.
        NextList(1);
        Rename("B");
        NextList(2);

        // Selecting a point of the first fence makes it the edited one; deleting it leaves "B".
        EditorObjectSelection.Instance.SetSelectedObjects(new[] { Generator.ElectronicFenceSystem[0].EFPointActiceNow[0] });
        Click("DeleteFence");
        // After the deletion the third list holds one fence only.
        WebRegion left = NextList(3).Single();
        Assert.Equal("B", System.Text.Encoding.UTF8.GetString(left.Name));
        Near(Square.Skip(1).ToArray(), Points(left));
        Assert.Single(Generator.ElectronicFenceSystem);
        Assert.Equal("B", Generator.UI_ReNameElectronicFence.text);
    }

    [Fact]
    public void WallsAndPointsAreHiddenAndShownAgain()
    {
        Start();
        Click("AddFence");
        Draw(Square);
        // The point objects are captured once, so the same objects are checked after each toggle.
        GameObject[] points = Generator.CurrentEditingEFS.EFPointActiceNow.ToArray();
        Assert.All(points, p => Assert.True(p.transform.Find("EFWall").gameObject.activeSelf));

        Switch("WallsSwitch").AnimateSwitch();
        Switch("PointsSwitch").AnimateSwitch();
        Assert.All(points, p => Assert.False(p.transform.Find("EFWall").gameObject.activeSelf));
        Assert.All(points, p => Assert.False(p.GetComponent<MeshRenderer>().enabled));

        Switch("WallsSwitch").AnimateSwitch();
        Switch("PointsSwitch").AnimateSwitch();
        Assert.All(points, p => Assert.True(p.transform.Find("EFWall").gameObject.activeSelf));
        Assert.All(points, p => Assert.True(p.GetComponent<MeshRenderer>().enabled));
    }

    [Fact]
    public void GizmoDragMovesAPointOfTheRenamedFenceAndUpdatesTheServer()
    {
        Start();
        Click("AddFence");
        Draw(Square);
        NextList(0);

        Rename("Gate");
        NextList(1);

        GameObject point = Generator.CurrentEditingEFS.EFPointActiceNow[1];
        EditorObjectSelection.Instance.SetSelectedObjects(new[] { point });
        // The point is selected first so the gizmo moves it; point 1 at (6,0,2) dragged by
        // (1,0,0.5) ends at (7,0,2.5).
        EditorGizmoSystem.Instance.TranslationGizmo.Drag(new Vector3(1, 0, 0.5f));

        WebRegion fence = NextList(2).Single();
        Assert.Equal("Gate", System.Text.Encoding.UTF8.GetString(fence.Name));
        Near(new[] { Square[0], new Vector3(7, 0, 2.5f), Square[2], Square[3] }, Points(fence));
        // The label under the point follows the move, showing index 1 and the new position.
        Assert.Equal("1 (7.0,0.0,2.5)", point.transform.GetChild(0).GetChild(0).GetComponent<TMPro.TextMeshPro>().text);
    }

    [Fact]
    public void RenameWithAnEmptyNameShowsItsTip()
    {
        Start();
        Click("AddFence");
        Draw(Square);
        // An empty name is refused with a tip, and the fence keeps the name it already had.
        Rename("");
        Assert.Equal("Please enter E-Fence name!", GlobalRef.Instance.UniversalNotification.description);
        Assert.Equal("EF-F-0", Generator.CurrentEditingEFS.ElectronicFenceInfo.text);
    }

    [Fact]
    public void WithNoFenceLeftTheButtonsAskForANewOne()
    {
        Start();
        Click("AddFence");
        Draw(Square);
        // The web source moves to a server whose list has no fences: none is left to edit.
        using RegionsPeer empty = Holding(new WebRegions());
        Scene.Type(GlobalRef.Instance.ZalvitixPortInputField, empty.Port.ToString());
        Assert.True(Scene.Until(() => Generator.ElectronicFenceSystem.Count == 0, 3));
        // With no fence left, nothing is being edited, and the rename field shows the prompt to
        // create a region.
        Assert.Null(Generator.CurrentEditingEFS);
        Assert.Equal("Create New Region!", Generator.UI_ReNameElectronicFence.text);

        // Renaming with no fence leaves the prompt unchanged.
        Rename("Yard");
        Assert.Equal("Create New Region!", Generator.UI_ReNameElectronicFence.text);
        Generator.Btn_StartDrawElectronicFenceObj(true);
        Assert.Equal("Creat a new E-Fence first before drawing", GlobalRef.Instance.UniversalNotification.description);
        Switch("WallsSwitch").AnimateSwitch();
        Assert.Equal("Click again to showE-Fence wall", GlobalRef.Instance.UniversalNotification.description);
        Switch("PointsSwitch").AnimateSwitch();
        Assert.Equal("Click again to showE-Fence point", GlobalRef.Instance.UniversalNotification.description);
        // No assertion follows; the test only checks that deleting a point with no fence completes
        // without an exception.
        Click("DeleteLastPoint");
    }

    [Fact]
    public void SelectingPointsWithAnotherObjectEditsTheirFenceAndCentresOnThem()
    {
        Start();
        Click("AddFence");
        Draw(Square.Take(3).ToArray());
        Click("AddFence");
        Draw(Square.Skip(1).ToArray());
        Rename("Gate");

        GameObject[] points = Generator.ElectronicFenceSystem[0].EFPointActiceNow.ToArray();
        // The selection mixes the fence plane with two points of the first fence; the points
        // decide which fence is edited.
        EditorObjectSelection.Instance.SetSelectedObjects(new[] { SceneBuilder.Objects["ElectronicFencePlane"], points[0], points[1] });
        Assert.Same(Generator.ElectronicFenceSystem[0], Generator.CurrentEditingEFS);
        // The camera centres on the mean of the two selected points: (2,0,2) and (6,0,2) give
        // (4,0,2).
        Near(new[] { (Square[0] + Square[1]) / 2 }, new[] { Global.Instance.CameraFocusCenter });

        // Both fences named alike: a point still picks its own fence.
        Rename("Gate");
        EditorObjectSelection.Instance.SetSelectedObjects(new[] { Generator.ElectronicFenceSystem[1].EFPointActiceNow[0] });
        Assert.Same(Generator.ElectronicFenceSystem[1], Generator.CurrentEditingEFS);
    }

    [Fact]
    public void ADrawerWithoutWireframeStillFillsItsOutline()
    {
        Start();
        // A drawer built by hand with no WireframeShader component, to check that filling the
        // outline does not depend on one.
        GameObject go = new GameObject("Drawer", typeof(MeshFilter), typeof(MeshRenderer), typeof(ElectronicFenceDrawer));
        go.transform.SetParent(new GameObject("Fence").transform, false);
        ElectronicFenceDrawer drawer = go.GetComponent<ElectronicFenceDrawer>();
        foreach (Vector3 p in Square)
        {
            Transform v = new GameObject("Point").transform;
            v.SetParent(go.transform, false);
            // Local positions under the drawer, which itself sits at the origin of its parent.
            v.localPosition = p;
            drawer.vertices.Add(v);
        }
        drawer.Draw();
        Scene.Frames(1);
        // After one frame the four points are filled as two triangles, giving 6 indices.
        Assert.Equal(6, go.GetComponent<MeshFilter>().mesh.triangles.Length);
    }
}
