/*
 * Reads tags and ids encoded in GameObject names, as brace "{...}" and bracket "[...]" groups, by
 * walking from a transform up through its parents. One walk collects every group up to the root,
 * another stops at the nearest group, and the outer-id lookup skips the starting node.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class EditorUtils {

    public static string[] GetAllTagsUpward(Transform node) {
        List<string> tags = new List<string>();
        for(Transform it = node; it!=null; it = it.parent) {
            string name = it.gameObject.name;
            // On each node, brace entries go in before bracket entries, and each group is
            // reversed, so an extraction "a;b" adds "b" then "a". Nodes nearer the start come
            // first, and empty entries from ";;" are kept.
            if(name.Contains("{") && name.Contains("}")) {
                List<string> newTags = new List<string>(LangUtils.ExtractSubtringInBrackets(name, "{", "}").Split(';'));
                newTags.Reverse();
                tags.AddArray(newTags.ToArray());
            }

            if(name.Contains("[") && name.Contains("]")) {
                List<string> newTags = new List<string>(LangUtils.ExtractSubtringInBrackets(name, "[", "]").Split(';'));
                newTags.Reverse();
                tags.AddArray(newTags.ToArray());
            }
        }
        return tags.ToArray();
    }
    public static string[] GetNearestTagsUpward(Transform node) {
        List<string> tags = new List<string>();
        for(Transform it = node; it != null; it = it.parent) {
            string name = it.gameObject.name;
            // Stops at the first node that has either group, preferring braces when a node has
            // both, and keeps the entries in their order.
            if(name.Contains("{") && name.Contains("}")) {
                tags.AddArray(LangUtils.ExtractSubtringInBrackets(name, "{", "}").Split(';'));
                break;
            }

            if(name.Contains("[") && name.Contains("]")) {
                tags.AddArray(LangUtils.ExtractSubtringInBrackets(name, "[", "]").Split(';'));
                break;
            }
        }
        return tags.ToArray();
    }

    public static string GetAllTagsUpwardJoined(Transform node) {
        string[] tags = GetAllTagsUpward(node);

        if(tags.Length == 0) {
            return string.Empty;
        }

        StringBuilder str = new StringBuilder(tags[0]);
        for(int iTag = 1; iTag < tags.Length; ++iTag) {
            // This joins with ";", while GetNearestTagsUpwardJoined joins with ", ".
            str.Append(";");
            str.Append(tags[iTag]);
        }
        return str.ToString();
    }
    public static string GetNearestTagsUpwardJoined(Transform node) {
        string[] tags = GetNearestTagsUpward(node);

        if(tags.Length == 0) {
            return string.Empty;
        }

        StringBuilder str = new StringBuilder(tags[0]);
        for(int iTag=1; iTag< tags.Length; ++iTag) {
            str.Append(", ");
            str.Append(tags[iTag]);
        }
        return str.ToString();
    }

    public static string GetOutterEntityId(Transform node) {
        // Starts at the parent, so the node's own bracket id is excluded. With "Dungeon[d]" above
        // "Room[r]" above the node, it returns what is extracted from the room's name. With no
        // bracketed ancestor, it returns string.Empty.
        for(Transform it = node.parent; it != null; it = it.parent) {
            string name = it.gameObject.name;
            if(name.Contains("[") && name.Contains("]")) {
                return LangUtils.ExtractSubtringInBrackets(name, "[", "]");
            }
        }
        return string.Empty;
    }
}
