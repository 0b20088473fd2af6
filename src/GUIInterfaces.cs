/*
 * Declares two contracts: one to draw a GUI window and one to handle a right click.
 */
using UnityEngine;

interface IGUIWindow
{
    void GUIwindow();
}

interface IMouseRightClick
{
    void RightClick();
}
