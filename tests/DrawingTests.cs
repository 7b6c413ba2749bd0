/*
 * Checks the drawing core: an InkManager holding an icing ink and an eraser ink, fed by a
 * LineRecorder, turns simulated touches into stroke meshes placed under the manager.
 * MakeInkManager builds that pair and sets its private fields while the manager is inactive. Drag
 * feeds one touch point per frame and then lifts the finger. The tests read the recorder's line
 * segments and the meshes' vertices, colours and uv2 extrusion. They also compare meshes drawn
 * live with meshes rebuilt by SetLinePoints from the same points. The asserts scale screen pixels
 * by 1024 x 768 into mesh coordinates.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>The drawing core: a finger on the screen leaves strokes that can be rebuilt from their points.</summary>
public class DrawingTests {
    static readonly Color Red = new Color(1f, 0f, 0f, 1f);

    /// <summary>An InkManager with an icing ink (strips or particles) and an eraser ink, and a LineRecorder, as a drawing scene holds them.</summary>
    internal static InkManager MakeInkManager(out LineRecorder recorder, MeshProvider icing = null, Material eraser = null) {
        // isDragging is static, so it is reset before each setup.
        LineRecorder.isDragging = false;
        recorder = new GameObject("LineRecorder").AddComponent<LineRecorder>();
        var go = new GameObject("InkManager");
        go.SetActive(false);
        var ink = go.AddComponent<InkManager>();
        // Materials without a shader carry only a name, which the tests use to tell icing strokes
        // from eraser strokes. If no provider is passed, icing uses a strips mesh.
        Host.SetField(ink, "_inks", new[] {
            new InkManager.Ink { BrushType = BrushType.icing, Material = new Material((Shader)null) { name = "Icing" },
                                 MeshProvider = icing ?? ScriptableObject.CreateInstance<StripsMeshFactory>() },
            new InkManager.Ink { BrushType = BrushType.eraser, Material = eraser ?? new Material((Shader)null) { name = "Eraser" },
                                 MeshProvider = ScriptableObject.CreateInstance<StripsMeshFactory>() },
        });
        Host.SetField(ink, "_lineRecorder", recorder);
        go.SetActive(true);
        return ink;
    }

    /// <summary>A finger held down through the screen points, one frame each, then lifted.</summary>
    internal static void Drag(params Vector2[] path) {
        // Each point is sent as a Moved touch held for one frame; no Began phase is ever sent.
        foreach (var p in path) { Engine.SetTouches(new Touch(0, p, TouchPhase.Moved)); Engine.Frame(); }
        // An empty touch list lifts the finger, and the extra frame lets the recorder close the
        // segment.
        Engine.SetTouches();
        Engine.Frame();
    }

    static Vector2[] Line(float y, params float[] xs) { return xs.Select(x => new Vector2(x, y)).ToArray(); }

    static Mesh MeshOf(Transform stroke) { return stroke.GetComponent<MeshFilter>().sharedMesh; }

    /// <summary>
    /// Only the vertex indices the triangles reference; the checks below look at these alone.
    /// </summary>
    static int[] Used(Mesh mesh) { return mesh.triangles.Distinct().ToArray(); }

    [Fact]
    public void DraggingAFingerLeavesOneStrokeAlongThePathInTheInkColourAndWidth() {
        using var world = new World();
        var ink = MakeInkManager(out var recorder);
        ink.SetInk(BrushType.icing);
        ink.Color = Red;
        ink.Width = 0.02f;

        // Five touches along y 300, from x 100 to x 500.
        Drag(Line(300f, 100f, 200f, 300f, 400f, 500f));

        var stroke = Assert.Single(ink.transform.Cast<Transform>());
        Assert.Equal("Icing", stroke.GetComponent<MeshRenderer>().sharedMaterial.name);
        var mesh = MeshOf(stroke);
        var used = Used(mesh);
        // More than 40 used vertices come from five touches, and the recorder holds more than 40
        // points, so points are added between the touches.
        Assert.True(used.Length > 40);
        var vertices = mesh.vertices; var colors = mesh.colors32; var extrusion = mesh.uv2;
        foreach (var i in used) {
            // Vertices lie on the centre line, with x from 100/1024 to 500/1024 and y at 300/768.
            // The width is carried separately in uv2, up to 0.02.
            Assert.InRange(vertices[i].x, 100f / 1024f - 1e-4f, 500f / 1024f + 1e-4f);
            Assert.Equal(300f / 768f, vertices[i].y, 4);
            Assert.Equal((Color32)Red, colors[i]);
            Assert.InRange(extrusion[i].magnitude, 0f, 0.02f + 1e-5f);
        }
        // The ribbon spans the whole path, its edges pushed out by the width.
        Assert.Equal(100f / 1024f, used.Min(i => vertices[i].x), 4);
        Assert.Equal(500f / 1024f, used.Max(i => vertices[i].x), 4);
        Assert.Equal(0.02f, used.Max(i => extrusion[i].magnitude), 4);
        // Lifting the finger ended the segment: an empty one waits for the next.
        Assert.Equal(2, recorder.lineSegments.Count);
        // The first segment holds the drawn points, and the second one is still empty.
        Assert.True(recorder.lineSegments[0].Count > 40);
        Assert.Empty(recorder.lineSegments[1]);
    }

    [Fact]
    public void SetLinePointsRebuildsTheMeshThatWasDrawnLiveFromTheSamePoints() {
        using var world = new World();
        var ink = MakeInkManager(out var recorder);
        ink.SetInk(BrushType.icing);
        // A turn back starts a second segment, a second drag a third.
        Drag(new Vector2(100, 300), new Vector2(300, 320), new Vector2(500, 360), new Vector2(300, 400), new Vector2(100, 420));
        Drag(Line(600f, 200f, 260f, 400f, 700f));
        // Both drags grew the one stroke at child 0, so its mesh covers all three segments.
        var live = MeshOf(ink.transform.GetChild(0));

        // The saved form: copies of the points, the empty last segment left out.
        var saved = recorder.lineSegments.Take(recorder.lineSegments.Count - 1).Select(s => s.Select(p => new LineRecorder.LinePoint {
            pos = p.pos, normal = p.normal, color = p.color, width = p.width, progress = p.progress,
            creationTime = p.creationTime, absoluteIndex = p.absoluteIndex, relativeIndex = p.relativeIndex }).ToList()).ToList();
        // Three segments: the two halves of the turning drag, plus the straight drag.
        Assert.Equal(3, saved.Count);
        // The rebuilt stroke is placed at z −0.5 and becomes child 1. Its mesh must match the live
        // one in every array.
        var rebuilt = ink.SetLinePoints(saved, 0, -0.5f);

        Assert.Equal(-0.5f, rebuilt.transform.localPosition.z);
        Assert.Same(rebuilt.transform, ink.transform.GetChild(1));
        var mesh = MeshOf(rebuilt.transform);
        Assert.Equal(live.vertices, mesh.vertices);
        Assert.Equal(live.triangles, mesh.triangles);
        Assert.Equal(live.uv, mesh.uv);
        Assert.Equal(live.uv2, mesh.uv2);
        Assert.Equal(live.colors32, mesh.colors32);
    }

    [Fact]
    public void ClearAllRemovesTheStrokesAndNoneOrStickerInkStopsADragFromDrawing() {
        using var world = new World();
        var ink = MakeInkManager(out var recorder);
        ink.SetInk(BrushType.icing);
        Drag(Line(300f, 100f, 300f, 500f));
        ink.SetInk(BrushType.eraser);
        Drag(Line(400f, 100f, 300f, 500f));
        // The newest stroke comes first among the children, so the eraser stroke is child 0.
        Assert.Equal(new[] { "Eraser", "Icing" }, ink.transform.Cast<Transform>().Select(t => t.GetComponent<MeshRenderer>().sharedMaterial.name));

        ink.ClearAll();
        // The frame lets the destroys finish before the children are counted.
        Engine.Frame();
        Assert.Equal(0, ink.transform.childCount);
        Assert.Empty(Object.FindObjectsOfType<InkBase>());

        // The none and sticker inks draw nothing from a drag.
        foreach (var stop in new[] { BrushType.none, BrushType.sticker }) {
            ink.SetInk(stop);
            Drag(Line(300f, 100f, 300f, 500f));
            Assert.Equal(0, ink.transform.childCount);
        }
    }

    [Fact]
    public void HideButtonLetsTheRecorderDrawOnlyWhileHeldAndAPickerHandsItsRecorderToTheInkManager() {
        using var world = new World();
        var ink = MakeInkManager(out var first);
        ink.SetInk(BrushType.icing);
        var pickerGo = new GameObject("Letter");
        pickerGo.SetActive(false);
        var recorder = pickerGo.AddComponent<LineRecorder>();
        pickerGo.AddComponent<LineRecorderPicker>().InkManager = ink;
        var buttonGo = new GameObject("HideButton");
        buttonGo.SetActive(false);
        // The hide button controls the picker's recorder, not the one MakeInkManager made.
        Host.SetField(buttonGo.AddComponent<HideButton>(), "_lineRecorder", recorder);
        buttonGo.SetActive(true);

        // Activating the picker hands its recorder to the ink manager in place of the first one.
        pickerGo.SetActive(true);
        Assert.Same(recorder, ink.LineRecorder);

        var pointer = new PointerEventData(EventSystem.current);
        // After a pointer up, a drag draws nothing.
        ExecuteEvents.Execute(buttonGo, pointer, ExecuteEvents.pointerUpHandler);
        Drag(Line(300f, 100f, 300f, 500f));
        Assert.Equal(0, ink.transform.childCount);

        // After a pointer down, drawing goes through the picker's recorder, and the first recorder
        // stays empty.
        ExecuteEvents.Execute(buttonGo, pointer, ExecuteEvents.pointerDownHandler);
        Drag(Line(300f, 100f, 300f, 500f));
        Assert.Equal(1, ink.transform.childCount);
        Assert.True(recorder.lineSegments[0].Count > 10);
        Assert.Empty(first.lineSegments[0]);
    }

    [Fact]
    public void AParticlesInkTurnsEveryPointIntoAQuad() {
        using var world = new World();
        var particles = ScriptableObject.CreateInstance<ParticlesMeshFactory>();
        // A sprite sheet two cells wide.
        particles.SpritesX = 2;
        var ink = MakeInkManager(out var recorder, particles);
        ink.SetInk(BrushType.icing);
        ink.Color = Red;

        // Three touches without a lift, so the stroke stays open while it is inspected.
        Engine.SetTouches(new Touch(0, new Vector2(100, 300), TouchPhase.Moved)); Engine.Frame();
        Engine.SetTouches(new Touch(0, new Vector2(200, 300), TouchPhase.Moved)); Engine.Frame();
        Engine.SetTouches(new Touch(0, new Vector2(300, 300), TouchPhase.Moved)); Engine.Frame();
        var points = recorder.lineSegments[0].ToList();
        var mesh = MeshOf(ink.transform.GetChild(0));

        Assert.True(points.Count > 20);
        var vertices = mesh.vertices; var corners = mesh.uv2; var uv = mesh.uv; var colors = mesh.colors32; var triangles = mesh.triangles;
        var cornerOffsets = new[] { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 1), new Vector2(-1, 1) };
        foreach (var p in points) {
            // Each point owns four vertices from relativeIndex × 4 and six triangle indices from
            // relativeIndex × 6. For example, point 3 uses vertices 12 to 15.
            int q = p.relativeIndex * 4;
            for (int c = 0; c < 4; c++) {
                // All four corners share the point position, with the creation time as z. uv2
                // gives the corner direction, running counterclockwise from (−1, −1).
                Assert.Equal(new Vector3(p.pos.x, p.pos.y, p.creationTime), vertices[q + c]);
                Assert.Equal(cornerOffsets[c], corners[q + c]);
                Assert.Equal((Color32)Red, colors[q + c]);
            }
            // Points take the two cells of the sprite sheet in turn.
            Assert.Equal(p.relativeIndex % 2 * 0.5f, uv[q].x);
            // Two triangles per quad: (q, q+1, q+2) and (q, q+2, q+3).
            Assert.Equal(new[] { q, q + 1, q + 2, q, q + 2, q + 3 }, triangles.Skip(p.relativeIndex * 6).Take(6));
        }
    }

    [Fact]
    public void AParticlesInkSpawnsItsAmountOfQuadsForEachPointAndDropsThosePastTheBufferCap() {
        foreach (var amount in new[] { 0f, 2.5f }) {
            // Each amount gets a fresh World.
            using var world = new World();
            var particles = ScriptableObject.CreateInstance<ParticlesMeshFactory>();
            particles.AmountMultiplier = amount;
            var ink = MakeInkManager(out var recorder, particles);
            ink.SetInk(BrushType.icing);
            Drag(Line(300f, 100f, 200f, 300f));
            var v = MeshOf(ink.transform.GetChild(0)).vertices;
            // Amount 0 spawns no quads, so every vertex stays at zero. Amount 2.5 gives 12
            // vertices per point, which is three quads of four.
            if (amount == 0f) Assert.All(v, x => Assert.Equal(Vector3.zero, x));
            else foreach (var p in recorder.lineSegments[0])
                for (int q = 0; q < 12; q++) Assert.Equal(new Vector3(p.pos.x, p.pos.y, p.creationTime), v[p.relativeIndex * 12 + q]);

            // A single point with relativeIndex 16250. At 12 vertices each, that is 195000 slots,
            // well past the 65000 the mesh stops at. Amount 0 gives 256 vertices instead.
            var far = new LineRecorder.LinePoint { pos = new Vector2(0.5f, 0.5f), relativeIndex = 16250 };
            var saved = ink.SetLinePoints(new List<List<LineRecorder.LinePoint>> { new List<LineRecorder.LinePoint> { far } }, 0, 0f);
            Assert.Equal(amount == 0f ? 256 : 65000, MeshOf(saved.transform).vertexCount);
        }
    }

    [Fact]
    public void AStrokeGrowingFromADotKeepsNoneOfTheDotsTriangles() {
        using var world = new World();
        var ink = MakeInkManager(out var recorder);
        ink.SetInk(BrushType.icing);
        Engine.SetTouches(new Touch(0, new Vector2(100, 300), TouchPhase.Moved)); Engine.Frame();
        Engine.SetTouches(new Touch(0, new Vector2(200, 300), TouchPhase.Moved)); Engine.Frame();
        // Two touches give two points, the first of which is a lone dot.
        Assert.Equal(2, recorder.lineSegments[0].Count);
        var rebuilt = ink.SetLinePoints(recorder.lineSegments, 0, 0f);
        // The rebuilt and live triangles match, so the live mesh kept none of the triangles it had
        // while the stroke was a dot.
        Assert.Equal(MeshOf(rebuilt.transform).triangles, MeshOf(ink.transform.GetChild(0)).triangles);
    }

    [Fact]
    public void OneBrushKeepsGrowingOneStrokeUntilItIsSavedAndTheNextStrokeIsDrawnInFront() {
        using var world = new World();
        var ink = MakeInkManager(out var recorder);
        ink.SetInk(BrushType.icing);
        Drag(Line(300f, 100f, 300f, 500f));
        int firstCount = recorder.lineSegments[0].Count;
        Drag(Line(500f, 100f, 300f, 500f));

        var stroke = Assert.Single(ink.transform.Cast<Transform>());
        // Three segments: two drags, plus the empty one waiting for the next.
        Assert.Equal(3, recorder.lineSegments.Count);
        // The vertex slots of the brush go on counting across its segments.
        Assert.Equal(firstCount, recorder.lineSegments[1][0].relativeIndex);
        // The top of the mesh is y 500/768, which comes from the second drag, so both drags are in
        // the one stroke.
        Assert.Equal(500f / 768f, MeshOf(stroke).vertices.Max(v => v.y), 4);

        // Saving ends the brush's stroke and leaves the recorder with a single segment.
        ink.SaveCurrentBrush();
        Assert.Single(recorder.lineSegments);
        Drag(Line(100f, 100f, 300f, 500f));

        Assert.Equal(2, ink.transform.childCount);
        // The newest stroke is child 0, is drawn in front with a smaller z, and its relative
        // indices start again from 0.
        var newest = ink.transform.GetChild(0);
        Assert.NotSame(stroke, newest);
        Assert.True(newest.localPosition.z < stroke.localPosition.z);
        Assert.Equal(0, recorder.lineSegments[0][0].relativeIndex);
    }
}
