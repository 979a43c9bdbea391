/*
 * Maps an icon name to its small-icon name: a mapping in the custom dictionary wins, else every
 * "icolarge" in the name becomes "ico" (e.g. "tree_icolarge" gives "tree_ico"), else the name
 * comes back unchanged.
 */
using ni.utils.str;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace ni.ui {
    public static class UIUtils {
        private static readonly Dictionary<Str, Str> customIconsDictionary = new Dictionary<Str, Str>();

        public static Str getCustomSmallIconName(Str iconName) {
            if (customIconsDictionary.ContainsKey(iconName)) {
                return customIconsDictionary[iconName];
            }

            if (iconName.String.Contains("icolarge")) {
                return Str.create(iconName.String.Replace("icolarge", "ico"));
            }

            return iconName;
        }
    }
}
