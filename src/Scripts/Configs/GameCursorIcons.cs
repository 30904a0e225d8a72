using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Configs
{
    [Serializable]
    public class GameCursorIcons
    {
        public enum CursorType
        {
            Main,
            hand,
            DragMap
        }

        [Serializable]
        public class CursorIcon
        {
            public CursorType type;
            public Texture2D texture;
            public Sprite sprite;
            public Vector2 hotspot;
        }

        public List<CursorIcon> cursorIcons = new List<CursorIcon>();

        public void SetHardwareCursor(CursorType cursorType)
        {
            CursorIcon cursorIcon = cursorIcons.Find(x => x.type == cursorType);
            if (cursorIcon != null)
            {
                Cursor.SetCursor(cursorIcon.texture, cursorIcon.hotspot, CursorMode.Auto);
            }
        }

        public void SetVirtualCursor(CursorType cursorType, Image cursorImage)
        {
            CursorIcon cursorIcon = cursorIcons.Find(x => x.type == cursorType);
            if (cursorIcon != null && cursorImage != null)
            {
                cursorImage.sprite = cursorIcon.sprite;
            }
        }
    }
}
