// Stand-in for the player's pointer and eyes on the Unity UI (host API of the UI stand-in): taps, label clicks, typing, drags and the visible text.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class UIHost
    {
        static GameObject s_DragObject;       // a held drag (joystick) until the next Drag call
        static PointerEventData s_DragData;

        internal static void ResetState() { s_DragObject = null; s_DragData = null; }

        static EventSystem ES() => EventSystem.current;

        // Pointer down, up and click on the topmost raycast target at the point, as a mouse click
        // or a finger tap does; mouse button 0 also clicks on the next frame.
        public static void Tap(Vector2 screenPoint)
        {
            InputDevice.MousePosition = screenPoint;
            InputDevice.MouseClick(0);

            var es = ES();
            var hits = new List<RaycastResult>();
            UIScene.Raycast(screenPoint, hits);
            var data = new PointerEventData(es) { position = screenPoint, pressPosition = screenPoint, button = PointerEventData.InputButton.Left, pointerId = -1, clickCount = 1, eligibleForClick = true };
            if (hits.Count == 0)
            {
                if (es != null) es.SetSelectedGameObject(null, data);
                return;
            }
            var top = hits[0].gameObject;
            data.pointerCurrentRaycast = hits[0];
            data.pointerPressRaycast = hits[0];

            // Selection moves to the selectable under the pointer (or clears).
            var selectHandler = ExecuteEvents.GetEventHandler<ISelectHandler>(top);
            if (es != null && selectHandler != es.currentSelectedGameObject) es.SetSelectedGameObject(null, data);

            var press = ExecuteEvents.ExecuteHierarchy(top, data, ExecuteEvents.pointerDownHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(top);
            if (press == null) press = clickHandler;
            data.pointerPress = press;
            data.rawPointerPress = top;

            if (press != null) ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
            if (press != null && press == clickHandler) ExecuteEvents.Execute(press, data, ExecuteEvents.pointerClickHandler);
        }

        // Taps the centre of the visible, interactable button (or toggle / input field) whose text
        // contains labelPart (or, failing that, whose object name does); a control inside a scroll
        // view is scrolled into view first.
        public static bool Click(string labelPart)
        {
            if (string.IsNullOrEmpty(labelPart)) return false;
            var drawn = UIScene.Collect();
            UIScene.SortTopmostFirst(drawn);
            var controls = new List<Selectable>();
            foreach (var d in drawn)
            {
                if (d.world) continue;
                var sel = d.graphic.GetComponentInParent<Selectable>();
                if (sel != null && !controls.Contains(sel) && sel.IsActive() && sel.IsInteractable()) controls.Add(sel);
            }
            // Exact labels first, then partial ones, then object names; each topmost first.
            var byLabel = controls.Where(c => Label(c).IndexOf(labelPart, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(c => string.Equals(Label(c).Trim(), labelPart.Trim(), StringComparison.OrdinalIgnoreCase) ? 0 : 1).ToList();
            var byName = controls.Where(c => c.name.IndexOf(labelPart, StringComparison.OrdinalIgnoreCase) >= 0);
            var screen = new Rect(0, 0, Screen.width, Screen.height);
            foreach (var sel in byLabel.Concat(byName))
            {
                var rt = sel.transform as RectTransform;
                if (rt == null) continue;
                var sr = sel.GetComponentInParent<ScrollRect>();
                if (sr != null && sr.transform != sel.transform) sr.ScrollIntoView(rt);
                Vector2 centre = UIScene.ScreenRect(rt).center;
                if (!screen.Contains(centre)) continue;
                var hits = new List<RaycastResult>();
                UIScene.Raycast(centre, hits);
                if (hits.Count == 0) continue;
                var hitSel = hits[0].gameObject.GetComponentInParent<Selectable>();
                if (hitSel != sel && !hits[0].gameObject.transform.IsChildOf(sel.transform)) continue;
                Tap(centre);
                return true;
            }
            return false;
        }

        // The text a control shows: its child texts, or its placeholder for an empty input field.
        static string Label(Selectable sel)
        {
            var parts = new List<string>();
            foreach (var t in sel.GetComponentsInChildren<TMP_Text>())
                if (t.isActiveAndEnabled && t.displayText.Trim().Length > 0) parts.Add(t.displayText.Trim());
            foreach (var t in sel.GetComponentsInChildren<Text>())
                if (t.isActiveAndEnabled && t.text.Trim().Length > 0) parts.Add(t.text.Trim());
            return string.Join(" ", parts).Replace('\n', ' ');
        }

        // Types into the selected (or focused) TMP_InputField; '\n' submits, '\b' deletes.
        public static bool Type(string text)
        {
            TMP_InputField field = null;
            var es = ES();
            if (es != null && es.currentSelectedGameObject != null) field = es.currentSelectedGameObject.GetComponent<TMP_InputField>();
            if (field == null)
                foreach (var go in EngineHost.AllGameObjects(false))
                {
                    var f = go.GetComponent<TMP_InputField>();
                    if (f != null && f.isFocused) { field = f; break; }
                }
            if (field == null || !field.isActiveAndEnabled) return false;
            field.TypeText(text);
            return true;
        }

        // Drags on the named object: pointer down and begin drag at its centre, then a drag by (dx, dy)
        // screen pixels. The pointer stays held (a joystick stays deflected) until the next Drag call;
        // Drag(name, 0, 0) just releases. A scroll view is released at once.
        public static bool Drag(string objectName, float dx, float dy)
        {
            bool released = Release();
            if (dx == 0 && dy == 0 && released) return true;

            GameObject target = null;
            foreach (var go in EngineHost.AllGameObjects(false))
            {
                if (go.name != objectName) continue;
                if (target == null) target = go;
                if (ExecuteEvents.GetEventHandler<IDragHandler>(go) != null) { target = go; break; }
            }
            if (target == null) return false;

            var rt = target.transform as RectTransform;
            Vector2 start = rt != null ? UIScene.ScreenRect(rt).center : (Vector2)Vector3.zero;
            var es = ES();
            var data = new PointerEventData(es) { position = start, pressPosition = start, button = PointerEventData.InputButton.Left, pointerId = -1 };
            var hits = new List<RaycastResult>();
            UIScene.Raycast(start, hits);
            if (hits.Count > 0) data.pointerCurrentRaycast = data.pointerPressRaycast = hits[0];

            data.pointerPress = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            var dragGo = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            data.pointerDrag = dragGo;
            if (dragGo != null)
            {
                ExecuteEvents.Execute(dragGo, data, ExecuteEvents.initializePotentialDrag);
                ExecuteEvents.Execute(dragGo, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
                data.position = start + new Vector2(dx, dy);
                data.delta = new Vector2(dx, dy);
                ExecuteEvents.Execute(dragGo, data, ExecuteEvents.dragHandler);
            }
            s_DragObject = target; s_DragData = data;
            if (dragGo == null || dragGo.GetComponent<ScrollRect>() != null) Release();
            return dragGo != null || data.pointerPress != null;
        }

        static bool Release()
        {
            var go = s_DragObject; var data = s_DragData;
            s_DragObject = null; s_DragData = null;
            if (data == null) return false;
            data.delta = Vector2.zero;
            if (data.pointerDrag != null && data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.dragging = false;
            if (data.pointerPress != null) ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            return true;
        }

        // The visible UI texts (world-space canvases seen through the main camera), top to bottom, then left to right. A text
        // fully covered by an opaque graphic drawn above it is not visible.
        public static List<string> ScreenText()
        {
            var screen = new Rect(0, 0, Screen.width, Screen.height);
            var drawn = UIScene.Collect();
            var items = new List<(string text, Rect r, UIScene.Drawn d)>();
            var opaque = new List<(Rect r, UIScene.Drawn d)>();
            foreach (var d in drawn)
            {
                var g = d.graphic;
                var rt = g.rectTransform;
                if (rt == null || d.alpha * g.color.a <= 0.01f) continue;
                Rect r = UIScene.ScreenRect(rt, d.world);
                string s = null;
                if (g is TMP_Text tmp) s = tmp.displayText;
                else if (g is Text txt) s = txt.supportRichText ? System.Text.RegularExpressions.Regex.Replace(txt.text, "<[^>]+>", "") : txt.text;
                else
                {
                    if (!d.world && d.alpha * g.color.a >= 0.95f) opaque.Add((UIScene.Intersect(r, d.clip), d));
                    continue;
                }
                s = string.Join(" ", s.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.Length > 0));
                if (s.Length == 0) continue;
                Rect vis;
                if (r.width <= 0 || r.height <= 0)
                {
                    // A zero-size rect still shows its (overflowing) text unless it is scaled away.
                    var ls = rt.lossyScale;
                    if (d.world || ls.x == 0 || ls.y == 0 || !d.clip.Contains(r.center) || !screen.Contains(r.center)) continue;
                    vis = new Rect(r.center, Vector2.zero);
                }
                else
                {
                    vis = UIScene.Intersect(UIScene.Intersect(r, d.clip), screen);
                    if (vis.width <= 0 || vis.height <= 0) continue;
                }
                items.Add((s, vis, d));
            }
            items.RemoveAll(it => opaque.Any(o => Above(o.d, it.d) && Covers(o.r, it.r)));

            // Rows by centre height (items whose centres are within 8 px share a row), then by x.
            items.Sort((a, b) => b.r.center.y.CompareTo(a.r.center.y));
            var result = new List<string>();
            int i = 0;
            while (i < items.Count)
            {
                float rowY = items[i].r.center.y;
                int j = i;
                while (j < items.Count && rowY - items[j].r.center.y <= 8f) j++;
                result.AddRange(items.Skip(i).Take(j - i).OrderBy(x => x.r.xMin).Select(x => x.text));
                i = j;
            }
            return result;
        }

        static bool Above(UIScene.Drawn a, UIScene.Drawn b) => a.sortingOrder != b.sortingOrder ? a.sortingOrder > b.sortingOrder : a.order > b.order;

        static bool Covers(Rect o, Rect r) => o.xMin <= r.xMin + 0.5f && o.yMin <= r.yMin + 0.5f && o.xMax >= r.xMax - 0.5f && o.yMax >= r.yMax - 0.5f;
    }
}
