using System;
using UnityEngine;

namespace Uzu
{
    public static class Util
    {
        /// <summary>
        /// The first descendant of that name, depth first, or null; without recursion only the
        /// direct children are searched.
        /// </summary>
        public static Transform FindInChildren(Transform parent, string name, bool recursive)
        {
            foreach (Transform child in parent)
            {
                if (child.name == name)
                {
                    return child;
                }
                if (recursive)
                {
                    Transform found = FindInChildren(child, name, true);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }

    public static class Misc
    {
        /// <summary>
        /// Opens the mail program with a new message. A mailto address carries plain text only, so
        /// isHtml cannot be passed on.
        /// </summary>
        public static void ShowMailComposer(string to, string subject, string body, bool isHtml)
        {
            Application.OpenURL("mailto:" + to + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body));
        }
    }
}
