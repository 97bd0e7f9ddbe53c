/*
 * Walks an Element2D tree on each IMGUI event, visiting parents before children. On the same pass
 * it hit-tests the pointer and, on layout, repaint and mouse-down events, draws each element with
 * its accumulated alpha, group clipping and scale or rotation matrix. Press and tap results come
 * back through ref parameters. Static fields keep the press position, the last pressed element and
 * the render timestamp between calls. It reads Event.current, so it must be called while a GUI
 * event is being processed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Element2DRenderer
{
    private static bool ClippingEnabled = true;
    /// <summary>
    /// In screen pixels: a release more than 25 px from the press point counts as a drag, not a
    /// tap.
    /// </summary>
    private static float DraggingRadius = 25f;
    /// <summary>
    /// Number of elements drawn during the current call, shown when DebugDrawElement2DCount is on.
    /// </summary>
    private static int testCount = 0;
    private static Matrix4x4 backupMatrix = Matrix4x4.identity;

    private static bool DebugDrawElement2DCount = false;

    private static bool DebugDrawMaxSizes = false;
    private static bool DebugDrawTextureAreas = false;
    private static bool DebugDrawClickableAreas = false;
    private static bool DebugLogTappedElement = false;
    private static bool DebugDrawIsGroup = false;

    private static bool DebugSkipRendering = false;

    /// <summary>
    /// Real seconds between consecutive StartRendering calls; it stays at zero until the second
    /// call.
    /// </summary>
    public static float deltaTime;
    private static Element2D lastDownElement;
    private static Vector2 mouseDownPos;
    private static float lastRenderTimestamp;

    /// <summary>
    /// tappedElement is only overwritten when a tap lands on an element, so the caller's value
    /// otherwise survives.
    /// </summary>
    public static void StartRendering(Element2D parent, bool inputEnabled, out bool isMouseOver, ref Element2D tappedElement)
    {
        float currentTimestamp = Time.realtimeSinceStartup;
        if (lastRenderTimestamp != 0)
        {
            deltaTime = currentTimestamp - lastRenderTimestamp;
        }

        lastRenderTimestamp = currentTimestamp;
        testCount = 0;
        
        isMouseOver = false;
        Element2D mouseDownElement = null;
        // Input.mousePosition has a bottom-left origin while GUI uses top-left: with a 1080 px
        // screen, a mouse y of 100 becomes 980.
        Vector2 mousePos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        bool down = inputEnabled && Event.current.type == EventType.MouseDown; //Is a press
        bool up = inputEnabled && Event.current.type == EventType.MouseUp; //Is a tap
        // Drawing and group handling run only for these event types.
        bool repaintOrLayout = Event.current.type == EventType.Layout || Event.current.type == EventType.Repaint || Event.current.type == EventType.MouseDown; //MouseDown is used in order to take priority in overlapping windows
        bool dragging = false;

        if (down)
        {
            mouseDownPos = mousePos;
        }
        else
        {
            if (up)
            {
                // A press at (100,100) released at (120,110) gives 500, which is below 625, so it
                // counts as a tap.
                dragging = (mousePos - mouseDownPos).sqrMagnitude > DraggingRadius * DraggingRadius;
                // Reset far away, so a later MouseUp with no recorded MouseDown counts as a drag.
                mouseDownPos = new Vector2(float.MaxValue,float.MaxValue);
            }
        }

        DisplayChildrenInElement2D(parent, 0, 0, 0, 0, true, up, down, dragging, repaintOrLayout, mousePos,
            ref isMouseOver, ref tappedElement, ref mouseDownElement);

        // Runs on every MouseUp, even when input is disabled.
        if (lastDownElement != null && Event.current.type == EventType.MouseUp)
        {
            lastDownElement.AppearUnpressed();
        }
        // Among all hit elements the last one visited wins, which is the one drawn on top.
        if(mouseDownElement != null)
        {
            mouseDownElement.AppearPressed();
            lastDownElement = mouseDownElement;
        }
        
        if (DebugLogTappedElement && mouseDownElement != null)
        {
            if (DebugMaster.LOGS_LEVEL >= 3)
                Debug.Log(mouseDownElement.nameID);
        }

        if (DebugDrawElement2DCount)
        {
            GUI.Label(new Rect(Screen.width/2 - 200, Screen.height/2, 400, 32), string.Empty + testCount);
        }
    }

    /// <summary>
    /// parentGroupX and parentGroupY are the absolute origin of the nearest enclosing group,
    /// because GUI.BeginGroup moves the drawing origin there.
    /// </summary>
    private static void DisplayChildrenInElement2D(Element2D e, float parentRecursiveX, float parentRecursiveY, float parentGroupX, float parentGroupY, bool testMouse, bool up, bool down, bool dragging, bool isRepaintEvent, Vector2 mousePos,
        ref bool isMouseOver, ref Element2D tappedElement, ref Element2D mouseDownElement)
    {
        if (e == null || !e.visible)
        {
            return;
        }

        // Runs for every visible element on every event, before clipping and the alpha check.
        e.Update();

        float currentRecursiveX = parentRecursiveX + e.x;
        float currentRecursiveY = parentRecursiveY + e.y;
        float currentGroupRelativeX = currentRecursiveX - parentGroupX;
        float currentGroupRelativeY = currentRecursiveY - parentGroupY;
        
        if (e.isGroup)
        {
            parentGroupX = currentRecursiveX;
            parentGroupY = currentRecursiveY;
        }

        // Skips the element and its whole subtree, with no hit test, when it lies past the
        // screen's right or bottom edge or its extent lies entirely above or left of the screen.
        if (ClippingEnabled && (currentRecursiveX > Screen.width || currentRecursiveY > Screen.height || currentRecursiveX < -e.maxWidth || currentRecursiveY < -e.maxHeight))
        {
            return;
        }

        if (e.isTappable && testMouse)
        {
            float currentClickableX = currentRecursiveX + e.clickableArea.x;
            float currentClickableY = currentRecursiveY + e.clickableArea.y;
            // The edges are inclusive.
            if (mousePos.x >= currentClickableX && mousePos.y >= currentClickableY && mousePos.x <= currentClickableX + e.clickableArea.width && mousePos.y <= currentClickableY + e.clickableArea.height)
            {
                // Once set to true it stays true for this call; an element with toggleMouseOver
                // false only leaves it false.
                if (!isMouseOver)
                {
                    isMouseOver = e.toggleMouseOver;
                }
                e.currentMouseDownFrameNumber = Time.frameCount;
                // A later hit in the same call replaces an earlier one, so a child overrides its
                // parent and a later sibling overrides an earlier one.
                if (up && !dragging)
                {
                    tappedElement = e;
                }
                else if (down)
                {
                    mouseDownElement = e;
                }
            }
        }

        if (DebugDrawMaxSizes)
        {
            GUI.color = new Color(1, 1, 1, 0.25f);
            GUI.Box(
                new Rect(currentRecursiveX, currentRecursiveY, e.maxWidth,
                         e.maxHeight), string.Empty);
            GUI.color = Color.white;
        }
        if (DebugDrawClickableAreas)
        {
            GUI.color = new Color(1, 1, 1, 0.25f);
            Rect clickableAreaTest = e.clickableArea;
            clickableAreaTest.x += currentRecursiveX;
            clickableAreaTest.y += currentRecursiveY;
            GUI.Box(clickableAreaTest, string.Empty);
            GUI.color = Color.white;
        }

        bool useMatrix = false;
        Matrix4x4 backupMatrix = Matrix4x4.identity;
        float currentAlpha = e.alpha*e.recursiveParentAlpha;
		
        // At zero alpha the element and its whole subtree are neither drawn nor hit-tested,
        // although the element itself was already tested above.
        if (currentAlpha > 0)
        {
            if (isRepaintEvent)
            {
                if (e.isGroup)
                {
                    if (DebugDrawIsGroup)
                    {
                        GUI.Box(
                            new Rect(currentGroupRelativeX, currentGroupRelativeY, e.groupWidth,
                                     e.groupHeight), string.Empty);
                    }
                    // Uses coordinates relative to the enclosing group, because nested GUI groups
                    // are relative to the outer group.
                    GUI.BeginGroup(new Rect(currentGroupRelativeX, currentGroupRelativeY, e.groupWidth,
                                            e.groupHeight));
                }

                bool scalingRequired = e.scale.x != 1 || e.scale.y != 1;
                // The matrix stays in place while the children are drawn, so they inherit the
                // scale and rotation, and it is restored afterwards.
                if (((e.rotation != 0) || scalingRequired))
                {
                    useMatrix = true;
                    backupMatrix = GUI.matrix;
                    if (scalingRequired)
                    {
                        Vector2 scalingPivotAbs = e.scalingPivot;
                        scalingPivotAbs.x += currentRecursiveX;
                        scalingPivotAbs.y += currentRecursiveY;
                        GUIUtility.ScaleAroundPivot(e.scale, scalingPivotAbs);
                    }
                    if (e.rotation != 0)
                    {
                        Vector2 rotationPivotAbs = e.rotationPivot;
                        rotationPivotAbs.x += currentRecursiveX;
                        rotationPivotAbs.y += currentRecursiveY;
                        GUIUtility.RotateAroundPivot(e.rotation, rotationPivotAbs);
                    }
                }

                if (!DebugSkipRendering)
                {
                    testCount++;
                    if (e.isGroup)
                    {
                        if (DebugDrawTextureAreas && e.texture != null)
                        {
                            GUI.Box(new Rect(0, 0, e.width, e.height), string.Empty);
                        }
                        // Inside its own group the element's origin is the group's corner.
                        e.DrawGUI(0, 0, currentAlpha);
                    }
                    else
                    {
                        if (DebugDrawTextureAreas && e.texture != null)
                        {
                            GUI.Box(new Rect(currentGroupRelativeX, currentGroupRelativeY, e.width, e.height), string.Empty);
                        }
                        e.DrawGUI(currentGroupRelativeX, currentGroupRelativeY, currentAlpha);
                    }
                }

                e.screenCoordinates = new Vector2(currentRecursiveX, currentRecursiveY);
            }
            
            if (e.children != null)
            {
                // Disposed children are collected and removed after the loop, so the list is not
                // changed while it is being indexed.
                List<Element2D> removedChildren = new List<Element2D>();
                if (e.isGroup)
                {
                    if (testMouse)
                    {
                        // A group clips its children, so a pointer outside the group's rect turns
                        // off hit testing for the whole subtree.
                        if (mousePos.x < currentRecursiveX || mousePos.y < currentRecursiveY || mousePos.x > currentRecursiveX + e.groupWidth || mousePos.y > currentRecursiveY + e.groupHeight)
                        {
                            testMouse = false;
                        }
                    }
                }

                int i = 0;
                while (  i < e.children.Count)
                {
                    Element2D child = e.children[i];
                    if (child.isDisposed)
                    {
                        removedChildren.Add(child);
                    }
                    else
                    {
                        DisplayChildrenInElement2D(e.children[i],
                            currentRecursiveX,
                            currentRecursiveY,
                            parentGroupX,
                            parentGroupY,
                            testMouse, 
                            up,
                            down,
                            dragging,
                            isRepaintEvent,
                            mousePos,
                            ref isMouseOver,
                            ref tappedElement, 
                            ref mouseDownElement);
                    }
                    i++;
                }

                if (removedChildren.Count > 0)
                {
                    foreach (Element2D element in removedChildren)
                    {
                        e.children.Remove(element);
                    }
                }
            }

            if (useMatrix)
            {
                GUI.matrix = backupMatrix;
            }

            // Matches the BeginGroup above, which was opened under the same condition.
            if (isRepaintEvent)
            {
                if (e.isGroup)
                {
                    GUI.EndGroup();
                }
            }
        }
    }
}
