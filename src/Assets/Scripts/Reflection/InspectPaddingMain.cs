/*
 * Logs a C-style struct layout for a fixed list of types. Each field line shows its offset, size
 * and end as reported by Marshal, and a byte pad[] line is added wherever a gap follows a field or
 * ends the struct. The figures describe the marshaled layout that Marshal.OffsetOf and
 * Marshal.SizeOf report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

// This "script" used paddling based on the field offsets to determine where the empty memory is in data structures
public static class InspectPaddingMain
{ 
    private class Line
    {
        public string text;
        public FieldInfo field;

        public int padding;
    }

    public static void inspectPaddingMain(string[] args)
    {
        Type[] NETWORKABLE_CLASSES = new Type[]
        {
            typeof(Prop),
            typeof(PlatformExtraData),

            typeof(Node),
            typeof(ConnectionPoint),
        };

        StringBuilder sb = new StringBuilder();

        foreach (Type classType in NETWORKABLE_CLASSES)
        {
            sb.AppendLine("struct " + classType.Name + " // " + sizeOf(classType));
            sb.AppendLine("{");

            // Padding is worked out between neighbours in the order GetFields returns them, and
            // private fields are included.
            FieldInfo[] fields = classType.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance );

            List<Line> lineDatas = new List<Line>();

            // arrange the lines
            for (int fieldIdx = 0; fieldIdx < fields.Length; fieldIdx++)
            {
                FieldInfo fi = fields[fieldIdx];
                string line = "  " + fi.FieldType.Name + " " + fi.Name + ";";

                var lineData = new Line()
                {
                    text = line,
                    field = fi,
                };

                // The gap after field i-1 is field i's offset minus field i-1's end. An int at
                // offset 0 (end 4) followed by a long at offset 8 gives padding 4.
                if (fieldIdx != 0)
                {
                    int nextOffset = (int)Marshal.OffsetOf(classType, fields[fieldIdx].Name);
                    int prevOffset = (int)Marshal.OffsetOf(classType, fields[fieldIdx-1].Name) + sizeOf(fields[fieldIdx-1].FieldType);
                    lineDatas[fieldIdx - 1].padding = nextOffset - prevOffset;

                    SUtil.ReleaseAssert(lineDatas[fieldIdx - 1].padding >= 0); // "we shouldnt have negative padding"
                }

                lineDatas.Add(lineData);
            }

            // pad text to longest line
            int maxLineSize = lineDatas.Max(l => l.text.Length);
            for (int i = 0; i < fields.Length; i++)
            {
                // Each text is padded with spaces to the longest line plus one, so the trailing
                // offset comments line up in one column.
                lineDatas[i].text += new string(' ', maxLineSize + 1 - lineDatas[i].text.Length);
            }

            // append all field lines
            for (int i = 0; i < lineDatas.Count; i++)
            {
                int offset = (int)Marshal.OffsetOf(classType, lineDatas[i].field.Name);
                int size = sizeOf(lineDatas[i].field.FieldType);
                int endExclusive = offset + size;

                // An int at offset 8 prints as "//   8 +   4 =  12".
                sb.AppendLine(lineDatas[i].text + string.Format("// {0,3} + {1,3} = {2,3}", offset, size, endExclusive));

                if (lineDatas[i].padding > 0)
                {
                    sb.AppendLine("  byte pad[" + lineDatas[i].padding + "];");
                }
            }

            // print any padding after the end
            int pad = sizeOf(classType) - ((int)Marshal.OffsetOf(classType, fields[fields.Length - 1].Name) + sizeOf(fields[fields.Length - 1].FieldType));
            // Tail padding is the struct size minus the last field's end; a 16-byte struct whose
            // last field ends at 12 gets pad[4].
            if (pad > 0) 
            {
                sb.AppendLine("  byte pad[" + pad + "];");
            }

            sb.AppendLine("}\n\n");
        }

        UnityEngine.Debug.Log(sb);
    }

    private static int sizeOf(Type type)
    {
        // Enums are sized as their underlying integer type.
        if (type.IsEnum) return sizeOf(Enum.GetUnderlyingType(type));

        return Marshal.SizeOf(type);
    }
}
