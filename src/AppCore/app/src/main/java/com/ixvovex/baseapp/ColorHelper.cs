    /*
     * Parses hex color text, with or without a "#", "0x" or "x" prefix, into a Unity Color or a
     * raw uint.
     */
    using UnityEngine;
    using System;

    public static class ColorHelper
    {
        public static Color HexToColor(string hex)
        {
            hex = hex.ToLower();
            hex = hex.Replace("0x", string.Empty);
            hex = hex.Replace("x", string.Empty);
            hex = hex.Replace("#", string.Empty);
            // Channels are fixed two-digit pairs, so "#FF8000" gives red 255/255 = 1, green
            // 128/255 ≈ 0.502 and blue 0, while fewer than six digits makes Substring throw.
            uint red = System.Convert.ToUInt32(hex.Substring(0, 2), 16);
            uint green = System.Convert.ToUInt32(hex.Substring(2, 2), 16);
            uint blue = System.Convert.ToUInt32(hex.Substring(4, 2), 16);
            if (hex.Length > 6)
            {
                uint alpha = System.Convert.ToUInt32(hex.Substring(6, 2), 16);
                return new Color((float)red / 0xff, (float)green / 0xff, (float)blue / 0xff, (float)alpha / 0xff);
            }
            // With no alpha pair, Unity's three-argument Color sets alpha to 1.
            return new Color((float)red / 0xff, (float)green / 0xff, (float)blue / 0xff);
        }

        public static uint HexToUint(string hex)
        {
            hex = hex.ToLower();
            hex = hex.Replace("0x", string.Empty);
            hex = hex.Replace("x", string.Empty);
            hex = hex.Replace("#", string.Empty);
            // More than eight hex digits overflow a uint and throw.
            return System.Convert.ToUInt32(hex, 16);
        }
    }
