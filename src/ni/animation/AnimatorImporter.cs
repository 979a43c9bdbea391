/*
 * Converts the animation sources found under each resource folder's Animation directory into
 * AnimatorSerializer data and writes each result to a "<name>MA.txt" file beside its source. The
 * public import entry points clear the shared static maps and lists, then call importAnimation for
 * each folder, which picks a reader by file extension and queues a callback that rebuilds the
 * folder's atlas list. postProcessForComposites then merges objects whose names carry Up/Fup/Down,
 * shadow, bounds, hotzone or Left/Right markers into composite objects through
 * CompositeAnimatorEditor. After that every serializer in mapToWrite is written, and only then do
 * the queued list callbacks run, so the list sees the new files. The TexturePacker reader also
 * fills in missing camera angles by mirroring or copying neighbouring cameras. Because all working
 * state is static, one import must finish before the next begins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using ni.game.based;
using ni.serialization;
using ni.utils.math;
using ni.utils.str;
using ni.animation.mesh;
using UnityEngine;
using Tweening;
using App;
using Audio;
using Collections;
using Editor;
using EditorEvents2;

namespace ni.animation
{
	public static class AnimatorImporter
	{
		/// <summary>
		/// Fallback sequence name for a composite part that has no sequence name of its own, for
		/// example a frame whose sequence segment is just "shadow". postProcessForComposites
		/// matches it whenever a part lacks the exact sequence.
		/// </summary>
		private static readonly Str str_sysSequenceName = Str.create("system_all");
		/// <summary>
		/// Buffer reused by validateFilename. It is cleared at the start of each call, so two calls
		/// can't overlap.
		/// </summary>
		private static readonly StringBuilder myStringBuilder = new StringBuilder();

		/// <summary>
		/// Base object names that become composites. The list is index-aligned with
		/// toRenameSerializer: every Add here in the TexturePacker reader is paired with an Add
		/// there, and postProcessForComposites reads both lists at the same index.
		/// </summary>
		private static readonly List<Str> toRename = new List<Str>();

		/// <summary>
		/// Maps a plain object name to the serializer of the atlas in which it had an ordinary
		/// frame (not shadow, bounds or hotzone). postProcessForComposites uses this in preference
		/// to toRenameSerializer when it decides where the finished composite goes.
		/// </summary>
		private static readonly KeyValueMap<string, AnimatorSerializer> aMap = new KeyValueMap<string, AnimatorSerializer>();

		/// <summary>
		/// Every AnimatorSerializer built during a run, paired with the output path it is written
		/// to after post-processing.
		/// </summary>
		private static readonly KeyValueMap<AnimatorSerializer, string> mapToWrite = new KeyValueMap<AnimatorSerializer, string>();
		/// <summary>
		/// Serializer that was current when the matching toRename entry was added. It is the
		/// default owner of the exported composite.
		/// </summary>
		private static readonly List<AnimatorSerializer> toRenameSerializer = new List<AnimatorSerializer>();

		/// <summary>
		/// One sub-object of a composite. It holds its full "$"-suffixed name, a z offset, a part
		/// type, a horizontal alignment (0 none, 1 Right, -1 Left) and the names of the sequences
		/// it has frames in.
		/// </summary>
		private class CompositePart
		{
			public readonly Str name;
			public float z;
			public PartTypeEnum partType;
			public int alignment;
			public readonly List<Str> sequences = new List<Str>();

			public CompositePart(Str name)
			{
				this.name = name;
			}

			/// <summary>
			/// Compares string values one by one, so it works on plain strings such as the first
			/// segment of a composite sequence name.
			/// </summary>
			public bool hasSequence(string sequenceName)
			{
				for (int i = 0; i < sequences.Count; i++)
				{
					Str sequence= sequences[i];
					if (sequenceName == sequence.String)
						return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Parts of one composite, kept in the order each part was first registered.
		/// postProcessForComposites walks them in this order.
		/// </summary>
		private class CompositeClass
		{
			public readonly List<CompositePart> myParts = new List<CompositePart>();

			/// <summary>
			/// Looks the part up by name. The first call for a name fixes its type, z and
			/// alignment; later calls only add the sequence if it isn't already listed. Example:
			/// addPart("hero$up1","walk",Up,-0.0002f) followed by
			/// addPart("hero$up1","run",normal,0) gives one Up part with z -0.0002 and sequences
			/// walk and run.
			/// </summary>
			public void addPart(Str partName, Str sequenceName, PartTypeEnum partType, float z, int alignment = 0)
			{
				CompositePart part = null;
				for (int i = 0; i < myParts.Count; i++)
				{
					// The loop does not break early. Names are unique within myParts, so at most
					// one entry matches.
					if (myParts[i].name == partName)
						part = myParts[i];
				}
				if (part == null)
				{
					part = new CompositePart(partName);
					part.partType = partType;
					part.z = z;
					part.alignment = alignment;
					myParts.Add(part);
				}
				if (part.sequences.IndexOf(sequenceName)==-1)
					part.sequences.Add(sequenceName);
			}
		}

		/// <summary>
		/// Composite descriptions keyed by base object name. A key is always added together with
		/// the matching toRename entry, so postProcessForComposites can index the map directly.
		/// </summary>
		private static readonly Dictionary<Str, CompositeClass> compositesMap = new Dictionary<Str, CompositeClass>();

		/// <summary>
		/// Every object serializer created by the TexturePacker reader in this run, keyed by full
		/// name, across all atlases of the run. postProcessForComposites also stores the renamed
		/// "$base" object here and replaces the original key with the exported composite.
		/// </summary>
		private static readonly Dictionary<Str, AnimatorObjectSerializer> objectsMap = new Dictionary<Str, AnimatorObjectSerializer>();
		/// <summary>
		/// Text that starts a sequence block in a Lua export. The sequence name follows it inside
		/// quotes.
		/// </summary>
		private const string BEGIN_SEQUENCE = "texinfo = createTextureInfoEx('";
		/// <summary>
		/// Text that ends a sequence block. The fps value follows FRAMES on this same row.
		/// </summary>
		private const string BEGIN_SEQUENCE_INFO = "addTextureInfoExNodes(texinfo";
		private const string FRAMES = "frames, ";

		/// <summary>
		/// Reads the number that follows key, up to whichever of the next comma or space comes
		/// first, and divides it by scale. Example: in "dx=12.5, dy=3" with key "dx=" and scale
		/// 100, the text "12.5" is parsed and 0.125 is returned. The key must be present, because
		/// the start index is computed from its position.
		/// </summary>
		private static float getValueFromLua(string line, string key, float scale = 1)
		{
			int first = line.IndexOf(key, StringComparison.Ordinal) + key.Length;
			int last = line.IndexOf(",", first, StringComparison.Ordinal);
			int last1 = line.IndexOf(" ", first, StringComparison.Ordinal);
			if (last > last1)
			{
				last = last1;
			}
			return NIMathUtils.ParseToFloat(line.Substring(first, last - first)) / scale;
		}

		/// <summary>
		/// Reads one Lua sequence block that starts at lines[index]. Rows containing "u=" each
		/// become a frame. The block ends at the addTextureInfoExNodes row, whose fps (the text
		/// between "frames, " and ")") is stored, and that row's index is returned so the caller
		/// continues after it. If that row is never found, index + 1 is returned and the frames
		/// already added have no fps.
		/// </summary>
		private static int importMeshAnimatorSequenceFromLua(JsonSerializer.Array sequences, string[] lines, int index)
		{
			string line = lines[index];
			// Takes the quoted name by removing the marker prefix and the last three characters of
			// the row.
			string sequenceName = line.Substring(BEGIN_SEQUENCE.Length, line.Length - BEGIN_SEQUENCE.Length - 3);
			JsonSerializer sequence = sequences.addItem();
			sequence.add("name", sequenceName);
			JsonSerializer.Array frames = sequence.addArray("frames");
			for (int i = index + 1; i < lines.Length; i++)
			{
				line = lines[i].Trim();
				if (line.StartsWith(BEGIN_SEQUENCE_INFO))
				{
					int first = line.IndexOf(FRAMES, StringComparison.Ordinal) + FRAMES.Length;
					int last = line.IndexOf(")", StringComparison.Ordinal);
					int fps = NIMathUtils.ParseToInt(line.Substring(first, last - first));
					sequence.add("fps", fps);
					return i;
				}

				if (line.Contains("u="))
				{
					JsonSerializer f = frames.addItem();
					// Position and size are divided by 100, the scale used by every reader here.
					// The u, v, cu and cv values are stored as written.
					f.add("px", getValueFromLua(line, "dx=", 100.0f));
					f.add("py", getValueFromLua(line, "dy=", 100.0f));
					f.add("w", getValueFromLua(line, "w=", 100.0f));
					f.add("h", getValueFromLua(line, "h=", 100.0f));
					f.add("u", getValueFromLua(line, "u="));
					f.add("v", getValueFromLua(line, "v="));
					f.add("cu", getValueFromLua(line, "cu="));
					f.add("cv", getValueFromLua(line, "cv="));
				}
			}

			return index + 1;
		}

		/// <summary>
		/// Builds one mesh animator holding a single object named after the file, with category
		/// "object", and adds one sequence per sequence block in the Lua text.
		/// </summary>
		private static void importMeshAnimatorFromLua(string luaFile, Str fileNameWithoutExt, string filePath, string atlasPath)
		{
			AnimatorSerializer aSerializer = new AnimatorSerializer(fileNameWithoutExt, atlasPath, AnimatorType.meshAnimator);
			AnimatorObjectSerializer oSerializer = new AnimatorObjectSerializer(fileNameWithoutExt, "object", false, true);
			aSerializer.addObject(oSerializer);
			TextFile luaReader = new TextFile(luaFile);
			string txt = luaReader.ReadAll();
			string[] lines = txt.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				if (lines[i].Trim().StartsWith(BEGIN_SEQUENCE))
				{
					// The index returned is the block's closing row, and the for loop's increment
					// moves past it. Example: a block that starts at row 10 and closes at row 25
					// resumes the scan at row 26.
					i = importMeshAnimatorSequenceFromLua(oSerializer.Sequences, lines, i);
				}
			}

			mapToWrite.set(aSerializer, filePath);
		}

		/// <summary>
		/// Reads a TexturePacker .tpsheet. Rows containing "0;0;0;0" are sprite rows and are
		/// grouped into sequences by the folder directly above each sprite; every sequence gets 30
		/// fps. A ":size=WxH" row sets the atlas size used for UVs. Until that row has been read
		/// the divisor is 1, so it must come before the sprite rows.
		/// </summary>
		private static void importMeshAnimatorFromTPSheet(string tpSheetFile, Str fileNameWithoutExt, string filePath, string atlasPath)
		{
			AnimatorSerializer aSerializer = new AnimatorSerializer(fileNameWithoutExt, atlasPath, AnimatorType.meshAnimator);
			AnimatorObjectSerializer oSerializer = new AnimatorObjectSerializer(fileNameWithoutExt, "object", false, true);
			aSerializer.addObject(oSerializer);
			TextFile luaReader = new TextFile(tpSheetFile, Encoding.ASCII);
			string txt = luaReader.ReadAll();
			string[] lines = txt.Split('\n');
			var frames = new Dictionary<string, JsonSerializer.Array>();
			float texWidth = 1;
			float texHeight = 1;
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i].Trim();
				if (line.Contains("0;0;0;0"))
				{
					string[] lineParts = line.Split(' ');
					int last = lineParts[0].LastIndexOf("/", StringComparison.Ordinal);
					// The sequence name is the path segment just before the sprite's file name.
					// Example: "anim/walk/0001;12;34;56;78" gives "walk". With only one '/', the
					// search returns -1, first becomes 0, and the first segment is used. The path
					// needs at least one '/'.
					int first = lineParts[0].Substring(0, last).LastIndexOf("/", StringComparison.Ordinal) + 1;
					string sequenceName = lineParts[0].Substring(first, last - first);
					JsonSerializer.Array frame;
					if (frames.ContainsKey(sequenceName))
					{
						frame = frames[sequenceName];
					}
					else
					{
						JsonSerializer sequence = oSerializer.Sequences.addItem();
						sequence.add("name", sequenceName);
						sequence.add("fps", 30);
						frame = sequence.addArray("frames");
						frames[sequenceName] = frame;
					}
					string[] offsets = lineParts[1].Split(';');
					// Splitting the sprite field on ';' gives coords[0] = path, [1] = x, [2] = y,
					// [3] = width and [4] = height. The second space-separated field gives the
					// pivot offsets.
					string[] coords = lineParts[0].Split(';');
					JsonSerializer f = frame.addItem();
					f.add("px", NIMathUtils.ParseToFloat(offsets[0]));
					f.add("py", NIMathUtils.ParseToFloat(offsets[1]));
					// Sizes are divided by 100 and UVs by the atlas size. Example: a width of 56
					// on a 512-wide atlas gives w = 0.56 and cu = 0.109375.
					f.add("w", NIMathUtils.ParseToFloat(coords[3])/100);
					f.add("h", NIMathUtils.ParseToFloat(coords[4])/100);
					f.add("u", NIMathUtils.ParseToFloat(coords[1])/texWidth);
					f.add("v", NIMathUtils.ParseToFloat(coords[2])/texHeight);
					f.add("cu", NIMathUtils.ParseToFloat(coords[3])/texWidth);
					f.add("cv", NIMathUtils.ParseToFloat(coords[4])/texHeight);
				}
				else if (line.Contains(":size="))
				{
					// Assumes the row begins with ":size=". The rest of the row is split on 'x'
					// into width and height.
					string[] textureSize = line.Substring(":size=".Length).Trim().Split('x');
					texWidth = NIMathUtils.ParseToFloat(textureSize[0]);
					texHeight = NIMathUtils.ParseToFloat(textureSize[1]);
				}
			}

			mapToWrite.set(aSerializer, filePath);
		}

		/// <summary>
		/// Returns the composite registered for objectName, creating and registering an empty one
		/// on first use. Every caller passes the static compositesMap.
		/// </summary>
		private static CompositeClass registerPartForComposite(Dictionary<Str, CompositeClass> compositesMap, Str objectName)
		{
			CompositeClass composite;
			compositesMap.TryGetValue(objectName, out composite);
			if (composite == null)
			{
				composite = new CompositeClass();
				compositesMap.Add(objectName, composite);
			}
			return composite;
		}

		/// <summary>
		/// Finds the first layering marker in a name. "Up" is checked first, then "Fup", then
		/// "Down", with case-sensitive matching, so "Fup" is not taken for "Up". The marker's index
		/// is returned, or -1 if none is found. Up parts get z = -0.0001 × (postfix + 1), Down
		/// parts get +0.0001 × (postfix + 1), and FastUp always gets -0.0001. Example: if the
		/// integer read after "Up" in "heroUp2" is 2, z is -0.0003.
		/// </summary>
		private static int getIndexForUpDown(string objectName, out PartTypeEnum partType, out float z)
		{
			int idx = objectName.IndexOf("Up", StringComparison.Ordinal);
			if (idx != -1)
			{
				z = -0.0001f * (StringUtils.readIntPostfix(objectName, idx + 2)+1);
				partType = PartTypeEnum.Up;
				return idx;
			}
			
			idx = objectName.IndexOf("Fup", StringComparison.Ordinal);
			if (idx != -1)
			{
				z = -0.0001f;
				partType = PartTypeEnum.FastUp;
				return idx;
			}
			
			idx = objectName.IndexOf("Down", StringComparison.Ordinal);
			if (idx != -1)
			{
				z = 0.0001f * (StringUtils.readIntPostfix(objectName, idx + 4)+1);
				partType = PartTypeEnum.normal;
				return idx;
			}
			// With no marker, z is 0, the type is normal and -1 is returned. Callers use -1 to
			// skip composite handling.
			z = 0;
			partType = PartTypeEnum.normal;
			return idx;
		}

		/// <summary>
		/// Keeps letters, digits and the characters _ / - space . and drops every other character.
		/// Example: "walk(1)" becomes "walk1".
		/// </summary>
		private static string validateFilename(string filename)
		{
			myStringBuilder.Clear();
			for (int i = 0; i < filename.Length; i++)
			{
				char c = filename[i];
				if (char.IsLetter(c) || char.IsDigit(c) || c == '_' || c == '/' || c == '-' || c == ' ' || c == '.')
					myStringBuilder.Append(c);
			}
			return myStringBuilder.ToString();
		}

		/// <summary>
		/// Reads a TexturePacker JSON atlas. Each frame's filename is split into category, object
		/// and sequence (plus optional extra segments and a camera index). Names are rewritten for
		/// composite markers, the object and sequence serializers are created or reused, one frame
		/// with pivot and UV is appended, and the object's bounding box is widened. When all frames
		/// are read, each camera set is completed.
		/// </summary>
		private static void importMeshAnimatorFromJSON_TexturePacker(JsonSerializer json, AnimatorSerializer aSerializer)
		{
			JsonSerializer meta = json.getObject("meta");
			JsonSerializer size = meta.getObject("size");
			float texWidth = size.getInt("w");
			float texHeight = size.getInt("h");
			// An atlas side that is not a multiple of 4 is only logged. The import carries on.
			int r1 = size.getInt("w") % 4;
			int r2 = size.getInt("h") % 4;
			string image = meta.getString("image");
			if (r1 != 0 || r2 != 0)
			{
				GameContext.getLogger(LogLevel.debug)?.log("red", image + " атлас имеет неэффективные размеры " + texWidth + "x" + texHeight);
			}

			JsonSerializer.Array frameArr = json.getArray("frames");
			if (frameArr != null)
			{
				KeyValueMap<string, SequenceHelper> sequenceHelpersMap = new KeyValueMap<string, SequenceHelper>();
				Dictionary<string, AnimatorSequenceSerializer> sequenceMap = new Dictionary<string, AnimatorSequenceSerializer>();
				for (int i = 0; i < frameArr.size(); i++)
				{
					JsonSerializer jsonObj = frameArr.getItem(i);
					// Parsing example: "frames/units/hero_walk" drops "frames/", takes "units" as
					// the category, leaves ["hero_walk"], splits that on '_' and pads it to
					// ["hero","walk",""]. "units/hero" becomes ["hero","idle0"]. A name with no
					// '/' leaves nothing after the category and the frame is skipped.
					string frameName = jsonObj.getString("filename").Replace("frames/", string.Empty);
					// Frames whose name contains "Ico" are flagged as icons, and "Ico" is lowered
					// to "ico" before splitting. Their object, when created here, gets category
					// "icons".
					bool iconFrame = frameName.Contains("Ico");
					string[] fNames = frameName.Replace("Ico", "ico").Split('/');
					string category = fNames[0];
					{
						string[] nv = new string[fNames.Length - 1];
						for (int j = 0; j < nv.Length; j++)
						{
							nv[j] = fNames[j + 1];
						}

						fNames = nv;
					}
					if (fNames.Length == 1)
					{
						fNames = fNames[0].Split('_');
						if (fNames.Length == 2)
						{
							string[] nv = new string[3];
							nv[0] = fNames[0];
							nv[1] = fNames[1];
							nv[2] = string.Empty;
							fNames = nv;
						}
					}

					if (fNames.Length < 2)
					{
						if (fNames.Length == 1)
						{
							fNames = new[] { fNames[0], "idle0" };
						}
						else
						{
							continue;
						}
					}

					string f;

					// Object and sequence segments are reduced to the characters validateFilename
					// allows, with a warning whenever a name changes. This keeps the segments
					// usable as file and key names.
					f = validateFilename(fNames[0]);
					if (fNames[0] != f)
					{
						Debug.LogWarning("Имя объекта было изменено: " + fNames[0] + " --> " + f + "\n");
						fNames[0] = f;
					}

					f = validateFilename(fNames[1]);
					if (fNames[1] != f)
					{
						Debug.LogWarning("Сиквенс объекта был изменен: " + fNames[1] + " --> " + f + "\n");
						fNames[1] = f;
					}

					Str objectName = Str.create(fNames[0]);
					Str initialSequenceName;
					initialSequenceName = Str.create(fNames[1]);
					// Only ordinary sequences record which atlas owns the plain object name.
					// Frames that are only shadow, bounds or hotzone do not claim ownership.
					if (initialSequenceName.String != "shadow" && initialSequenceName.String != "bounds" && initialSequenceName.String != "hotzone")
					{
						aMap.set(objectName.String, aSerializer);
					}
					PartTypeEnum partType;
					float z;
					// An object-name marker splits the object. Example: "heroUp1" registers base
					// "hero" (once, with this atlas's serializer) and turns the object into part
					// "hero$up1" with the Up type and z from getIndexForUpDown.
					int k = getIndexForUpDown(objectName.String, out partType, out z);

					if (k != -1)
					{
						Str prevName = Str.create(objectName.String.Substring(0, k));
						string newPartName = objectName.String.Substring(k);
						if (toRename.IndexOf(prevName) == -1)
						{
							toRename.Add(prevName);
							toRenameSerializer.Add(aSerializer);
						}

						CompositeClass composite = registerPartForComposite(compositesMap, prevName);
						objectName = Str.create(prevName.String + "$" + newPartName.ToLower());
						composite.addPart(objectName, initialSequenceName, partType, z);
					}

					// A sequence-name marker works the same way on the current object name.
					// Example: object "hero" with sequence "walkUp" becomes part "hero$up" with
					// sequence "walk". Replace removes every occurrence of the marker text.
					k = getIndexForUpDown(initialSequenceName.String, out partType, out z);
					if (k != -1)
					{
						if (toRename.IndexOf(objectName) == -1)
						{
							toRename.Add(objectName);
							toRenameSerializer.Add(aSerializer);
						}

						CompositeClass composite = registerPartForComposite(compositesMap, objectName);
						string newPartName = initialSequenceName.String.Substring(k);
						initialSequenceName = Str.create(initialSequenceName.String.Replace(newPartName, string.Empty));
						objectName = Str.create(objectName.String + "$" + newPartName.ToLower());
						composite.addPart(objectName, initialSequenceName, partType, z);
					}

					// A sequence starting with "shadow" moves the frame into a "$shadow" part with
					// z 0.0002. Example: "shadowWalk" becomes sequence "Walk" of part
					// "hero$shadow", and a bare "shadow" becomes system_all. The markers are
					// applied in turn, each appending a suffix, so they can chain, as in
					// "hero$up$shadow".
					if (initialSequenceName.String.StartsWith("shadow"))
					{
						if (toRename.IndexOf(objectName) == -1)
						{
							toRename.Add(objectName);
							toRenameSerializer.Add(aSerializer);
						}

						CompositeClass composite = registerPartForComposite(compositesMap, objectName);
						string partName = "shadow";
						initialSequenceName = Str.create(initialSequenceName.String.Replace(partName, string.Empty));
						if (Str.isNullOrEmpty(initialSequenceName))
							initialSequenceName = str_sysSequenceName;
						objectName = Str.create(objectName.String + "$" + partName);
						composite.addPart(objectName, initialSequenceName, PartTypeEnum.shadow, 0.0002f);
					}
					
					// Bounds frames go into a "$bounds" part in the same way.
					// postProcessForComposites builds no keyframes for bounds parts.
					if (initialSequenceName.String.StartsWith("bounds"))
					{
						if (toRename.IndexOf(objectName) == -1)
						{
							toRename.Add(objectName);
							toRenameSerializer.Add(aSerializer);
						}

						CompositeClass composite = registerPartForComposite(compositesMap, objectName);
						string partName = "bounds";
						initialSequenceName = Str.create(initialSequenceName.String.Replace(partName, string.Empty));
						if (Str.isNullOrEmpty(initialSequenceName))
							initialSequenceName = str_sysSequenceName;
						objectName = Str.create(objectName.String + "$" + partName);
						composite.addPart(objectName, initialSequenceName, PartTypeEnum.bounds, 0.0002f);
					}
					
					// Hotzone frames go into a "$hotzone" part. Like bounds, they get no keyframes
					// in the composite.
					if (initialSequenceName.String.StartsWith("hotzone"))
					{
						if (toRename.IndexOf(objectName) == -1)
						{
							toRename.Add(objectName);
							toRenameSerializer.Add(aSerializer);
						}

						CompositeClass composite = registerPartForComposite(compositesMap, objectName);
						string partName = "hotzone";
						initialSequenceName = Str.create(initialSequenceName.String.Replace(partName, string.Empty));
						if (Str.isNullOrEmpty(initialSequenceName))
							initialSequenceName = str_sysSequenceName;
						objectName = Str.create(objectName.String + "$" + partName);
						composite.addPart(objectName, initialSequenceName, PartTypeEnum.hotzone, 0.0002f);
					}
					
					// "Left" is checked before "Right". Left gives alignment -1 and Right gives 1.
					// Example: "walkLeft" on "hero" becomes sequence "walk" of part "hero$left"
					// with alignment -1, which later drives the x keyframe in
					// postProcessForComposites.
					int a = initialSequenceName.String.IndexOf("Left", StringComparison.Ordinal);
					int al;
					if (a == -1)
					{
						a = initialSequenceName.String.IndexOf("Right", StringComparison.Ordinal);
						al = 1;
					}
					else
					{
						al = -1;
					}
					if (a != -1)
					{
						if (toRename.IndexOf(objectName) == -1)
						{
							toRename.Add(objectName);
							toRenameSerializer.Add(aSerializer);
						}

						CompositeClass composite = registerPartForComposite(compositesMap, objectName);
						string newPartName = initialSequenceName.String.Substring(a);
						initialSequenceName = Str.create(initialSequenceName.String.Replace(newPartName, string.Empty));
						objectName = Str.create(objectName.String + "$" + newPartName.ToLower());
						composite.addPart(objectName, initialSequenceName, PartTypeEnum.normal, 0.0f, al);
					}

					// Objects are created once per full name for the whole run. The first frame
					// seen fixes the object's category and the atlas it is added to, and the
					// object is registered with AnimatorRegistry at that point.
					AnimatorObjectSerializer o;
					if (objectsMap.ContainsKey(objectName))
					{
						o = objectsMap[objectName];
					}
					else
					{
						o = new AnimatorObjectSerializer(objectName, category, false, true);
						if (iconFrame)
						{
							o.Category = "icons";
						}

						aSerializer.addObject(o);
						objectsMap.Add(objectName, o);

						AnimatorRegistry.registerNewObject(o.Serializer);
					}
					// A sequence name that does not start with any prefix from SEQUENCE_DICTIONARY
					// is only logged. If the dictionary is empty, every name is logged.
					if (!checkSequenceName(initialSequenceName))
					{
						GameContext.getLogger(LogLevel.debug)?.log("blue", "Подозрительное имя сиквенса: " + initialSequenceName.String + " для объекта " + objectName + " в атласе " + image);
					}

					// The helper key is object plus sequence name before any camera path is
					// appended, so every camera of one sequence shares one helper.
					SequenceHelper sh = sequenceHelpersMap.get(objectName.String + initialSequenceName.String);
					int cameraIndex = -1;
					if (fNames.Length > 2)
					{
						// последнее поле может быть номером камеры
						string oldSequenceName = initialSequenceName.String;
						// The segments between the sequence and the last one are appended as a
						// path. Example: ["hero","walk","3","0001"] gives sequence "walk/3", and
						// the second-to-last segment, "3", is read as the camera.
						for (int j = 2; j < fNames.Length - 1; j++)
						{
							initialSequenceName = Str.create(initialSequenceName.String + "/" + fNames[j]);
						}

						if (fNames.Length > 2 && !string.IsNullOrEmpty(fNames[fNames.Length - 2]))
						{
							cameraIndex = parseCamera(fNames[fNames.Length - 2]);
							if (sh == null && cameraIndex != -1)
							{
								// A helper is created only for the first frame whose camera
								// parses. It is stored under the marker-stripped name, while its
								// SequenceName keeps the raw validated segment.
								sh = new SequenceHelper(o, fNames[1]);
								sequenceHelpersMap.set(objectName.String + oldSequenceName, sh);
							}
						}
					}

					AnimatorSequenceSerializer s;
					// Sequences are keyed by object plus the full name including the camera path.
					// Frames are appended in the order they appear in the atlas.
					if (sequenceMap.ContainsKey(objectName.String + initialSequenceName.String))
					{
						s = sequenceMap[objectName.String + initialSequenceName.String];
					}
					else
					{
						s = new AnimatorSequenceSerializer(o, initialSequenceName.String);
						o.addSequence(s);
						sequenceMap[objectName.String + initialSequenceName.String] = s;
						// Only a newly created sequence is placed into the helper's camera slot.
						// setup also keeps the object's sequence array for any cameras added
						// later.
						if (cameraIndex != -1)
						{
							sh.setup(o.Sequences, cameraIndex, s);
						}
					}

					// If there is no pivot the pivot is (0, 0). spriteSourceSize, sourceSize and
					// frame must exist, because they are read without checks.
					JsonSerializer apivot = jsonObj.getObject("pivot");
					JsonSerializer aframe = jsonObj.getObject("frame");
					JsonSerializer sourceSize = jsonObj.getObject("spriteSourceSize");

					float pivotX = 0.0f;
					float pivotY = 0.0f;
					if (apivot != null)
					{
						pivotX = apivot.getFloat("x");
						pivotY = apivot.getFloat("y");
					}

					float asw = sourceSize.getFloat("w");
					float ash = sourceSize.getFloat("h");
					AnimatorFrameSerializer frameSerializer = new AnimatorFrameSerializer();
					s.addFrame(frameSerializer);
					// For rotated frames the trimmed width and height swap before the UV sizes are
					// computed, and Rotation marks the frame.
					bool rotated = jsonObj.getBool("rotated");
					if (rotated)
					{
						frameSerializer.Rotation = 1;
						float temp = asw;
						asw = ash;
						ash = temp;
					}

					JsonSerializer sourceSizeObj = jsonObj.getObject("sourceSize");
					float ssw = sourceSizeObj.getFloat("w");
					float ssh = sourceSizeObj.getFloat("h");
					frameSerializer.SrcWidth = ssw / 100f;
					frameSerializer.SrcHeight = ssh / 100f;
					float srcX = sourceSize.getFloat("x");
					float srcY = sourceSize.getFloat("y");
					frameSerializer.SrcX = srcX / 100f;
					frameSerializer.SrcY = srcY / 100f;
					// The pivot is measured from the trimmed rectangle's left and bottom edges, in
					// units of 100 px. Example: source 200x100, trim x=20, y=10, h=70 and pivot
					// (0.5, 0.5) give px = 1.0 − 0.2 = 0.8 and py = 0.5 − (100 − 70 − 10)/100 =
					// 0.3.
					float px = ssw / 100f * pivotX - srcX / 100f;
					float py = ssh / 100f * (1 - pivotY) - (ssh - sourceSize.getFloat("h") - srcY) / 100f;
					frameSerializer.PX = px;
					frameSerializer.PY = py;

					frameSerializer.W = aframe.getFloat("w") / 100f;
					frameSerializer.H = aframe.getFloat("h") / 100f;
					// V is flipped because atlas y runs downward. Example: atlas height 512, frame
					// height 70 and y = 100 give v = (512 − 70 − 100)/512 ≈ 0.668.
					float atlTexU = aframe.getFloat("x") / texWidth;
					float atlTexV = (texHeight - ash - aframe.getFloat("y")) / texHeight;
					float atlTexSizeU = (asw / texWidth);
					float atlTexSizeV = (ash / texHeight);
					frameSerializer.U = atlTexU;
					frameSerializer.V = atlTexV;
					frameSerializer.CU = atlTexSizeU;
					frameSerializer.CV = atlTexSizeV;

					// The frame rectangle relative to the pivot spans from (−px, −py) to (W − px,
					// H − py). The object's minX, minY, maxX and maxY grow to cover every frame,
					// starting from float.MaxValue and float.MinValue when a key is absent.
					float x = -px;
					float y = -py;
					float w = frameSerializer.W - px;
					float h = frameSerializer.H - py;

					float minX = o.Serializer.getFloat("minX", float.MaxValue);
					float minY = o.Serializer.getFloat("minY", float.MaxValue);
					float maxX = o.Serializer.getFloat("maxX", float.MinValue);
					float maxY = o.Serializer.getFloat("maxY", float.MinValue);

					if (minX > x)
						o.Serializer.add("minX", x);

					if (minY > y)
						o.Serializer.add("minY", y);

					if (maxX < w)
						o.Serializer.add("maxX", w);

					if (maxY < h)
						o.Serializer.add("maxY", h);
				}

				// For each camera set: present sequences are marked as originals; if the set is
				// short of the full count, empty slots are filled from their mirror camera; the
				// list is padded with nulls to the full count; and neighbouring copies repeat
				// until no slot is null.
				foreach (KeyValueMap<string, SequenceHelper>.MapEntry sh in sequenceHelpersMap)
				{
					int count = 0;
					ActionList<AnimatorSequenceSerializer> cameras = sh.Value.SequencesData;
					for (int i = 0; i < cameras.size(); i++)
					{
						if (cameras.get(i) != null)
						{
							++count;
							cameras.get(i).isOriginalSequence = true;
						}
					}

					// The present-slot count is compared with the full size. For example, 5 slots
					// rounds up to 8, so at least three slots must be filled.
					int camerasCount = getCamerasCount(cameras.size());
					if (count < camerasCount) // наполняем недостающие ракурсы
					{
						for (int i = 0; i < camerasCount; i++)
						{
							if (cameras.get(i) == null)
							{
								// Mirror partners come from the tables below. For 8 cameras, slot
								// 5 is built from slot 7 flipped, and slots 2 and 6 have no
								// partner (-1), so they are left for the copy loop.
								int m = getMirrorCamera(i, camerasCount);
								if (m != -1)
								{
									copyCameraFlipped(sh.Value, cameras, m, i);
								}
							}
						}
					}

					for (int i = cameras.size(); i < camerasCount; i++)
					{
						cameras.add(i, null);
					}

					// Each pass marks the owning object as needing missed-camera processing,
					// copies between the two end slots when only one of them is set, then sweeps
					// forward and backward, copying a filled slot into an empty neighbour and
					// skipping the slot after each copy. Example with only slot 0 of 8 set: the
					// first pass fills 7, then 1, then 6.
					while (true)
					{
						count = 0;
						AnimatorSequenceSerializer lastNotNullCamera = null;
						for (int i = 0; i < cameras.size(); i++)
						{
							if (cameras.get(i) == null)
								count++;
							else
								lastNotNullCamera = cameras.get(i);
						}

						if (count == 0)
							break;

						lastNotNullCamera.ObjectSerializer.NeedProcessMissedCameras = true;

						AnimatorSequenceSerializer first = cameras.get(0);
						AnimatorSequenceSerializer last = cameras.get(cameras.size() - 1);
						if (first == null && last != null)
						{
							copyCamera(sh.Value, cameras, cameras.size() - 1, 0);
						}
						else if (first != null && last == null)
						{
							copyCamera(sh.Value, cameras, 0, cameras.size() - 1);
						}

						for (int i = 1; i < cameras.size(); i++)
						{
							if (cameras.get(i) == null)
							{
								copyCamera(sh.Value, cameras, i - 1, i);
								i++;
							}
						}

						for (int i = cameras.size() - 2; i >= 0; i--)
						{
							if (cameras.get(i) == null)
							{
								copyCamera(sh.Value, cameras, i + 1, i);
								i--;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds every composite queued in toRename. The base object is renamed
		/// "&lt;name&gt;$base", hidden in category "z" and loaded into the editor, and each part is
		/// added. The result is exported under the original name and category and gets one keyframe
		/// per part per sequence that shows, hides, fades or shifts the part. Finally it is added
		/// to the owning atlas serializer.
		/// </summary>
		private static void postProcessForComposites()
		{
			// The renderer cache is cleared and the current locale loaded before the composite
			// editor is created.
			RendererHolder.clearCache();
			GameContext.locale.LoadLocale(GameSettings.Locale());
			AnimatorObjectSerializer finalObject;
			CompositeAnimatorEditor editor = new CompositeAnimatorEditor(null);
			for (int i = 0; i < toRename.Count; i++)
			{
				AnimatorSerializer aSerializer = toRenameSerializer[i];

				Str nObjK = toRename[i];
				// The atlas that holds the plain object's ordinary frames takes precedence over
				// the serializer recorded when the name was queued.
				AnimatorSerializer aSerializer2 = aMap.get(nObjK.String);
				if (aSerializer2 != null)
					aSerializer = aSerializer2;

				// A queued name with no object of its own (for example, when only marker parts had
				// frames) is logged and skipped.
				if (!objectsMap.ContainsKey(nObjK))
				{
					Debug.LogError("Невозможно заипортировать объект: " + nObjK);
					continue;
				}

				AnimatorObjectSerializer oldSerializer = objectsMap[nObjK];
				Str baseObjectName = Str.create(nObjK + "$base");
				// The base object is re-keyed as "$base" in objectsMap and re-registered under
				// that name, so the editor can load it while the original name is kept for the
				// exported composite.
				oldSerializer.Name = baseObjectName;
				objectsMap[baseObjectName] = oldSerializer;
				string oldCategory = oldSerializer.Category;
				oldSerializer.Category = "z";
				AnimatorRegistry.registerNewObject(oldSerializer.Serializer, oldSerializer.Name);
				editor.LoadAnimator(oldSerializer.Name);
				// This lookup always succeeds, because each toRename entry is created together
				// with its composite.
				CompositeClass composite = compositesMap[nObjK];
				for (int j = 0; j < composite.myParts.Count; j++)
				{
					CompositePart part = composite.myParts[j];
					// Each part's full name was given an object by the TexturePacker reader right
					// after addPart, so objectsMap[part.name] always exists.
					if (part.name != oldSerializer.Name)
						editor.AddPart(part.name, part.name, part.partType, false);
					AnimatorObjectSerializer lastSerializer = objectsMap[part.name];
					lastSerializer.Category = "z";
					int initialSequenceCount = lastSerializer.SequenceSerializers.Count;
					if (oldSerializer.NeedProcessMissedCameras)
					{
						for (int m = oldSerializer.SequenceSerializers.Count, k = 0; k < m; k++)
						{
							AnimatorSequenceSerializer sequence = oldSerializer.SequenceSerializers[k];
							if (sequence.NeedProcessMissedCameras)
							{
								if (!lastSerializer.hasSequenceByShortName(sequence.ShortName, initialSequenceCount))
								{
									lastSerializer.hasSequenceByShortName("system_all", initialSequenceCount);
								}
							}
						}
					}
				}


				// The export takes the original name and the base object's original category. The
				// "import" flag marks it as produced by this importer.
				finalObject = editor.ExportAnimator(nObjK, oldCategory, false);
				finalObject.Serializer.add("import", true);
				objectsMap[nObjK] = finalObject;
				List<AnimatorSequenceSerializer> sequences = finalObject.SequenceSerializers;
				for (int j = 0; j < composite.myParts.Count; j++)
				{
					CompositePart part = composite.myParts[j];
					// Only non-base parts that are neither bounds nor hotzone get keyframes, one
					// per composite sequence.
					if (part.name != oldSerializer.Name && !part.name.String.Contains("bounds") && !part.name.String.Contains("hotzone"))
					{
						for (int k = 0; k < sequences.Count; k++)
						{
							AnimatorSequenceSerializer ssSequence = sequences[k];
							// Composite sequences may carry a camera path, as in "walk/3". Only
							// "walk" is matched against the part's sequences, with system_all as
							// the fallback.
							string[] seqPaths = ssSequence.Name.Split('/');
							string sequenceName = seqPaths[0];
							bool hasSequence = part.hasSequence(sequenceName);
							if (!hasSequence)
							{
								hasSequence = part.hasSequence(str_sysSequenceName.String);
								if (hasSequence)
								{
									sequenceName = str_sysSequenceName.String;
								}
							}

							bool in_ = false;
							bool out_ = false;
							// For shadow parts: a plain sequence (no In, Out, New or Del) uses the
							// exact sequence, else system_all, else the placeholder name, when any
							// of its four variants is missing. A New or In sequence the part lacks
							// plays the stripped name with a fade-in; a Del or Out sequence fades
							// out instead.
							if (part.name.String.Contains("shadow"))
							{
								bool new_ = seqPaths[0].Contains("New");
								bool del_ = seqPaths[0].Contains("Del");
								bool in_2 = seqPaths[0].Contains("In");
								bool out_2 = seqPaths[0].Contains("Out");
								if (!in_2 && !out_2 && !new_ && !del_)
								{
									if (!part.hasSequence(seqPaths[0] + "In") || !part.hasSequence(seqPaths[0] + "Out") || !part.hasSequence(seqPaths[0] + "New") || !part.hasSequence(seqPaths[0] + "Del"))
									{
										if (part.hasSequence(seqPaths[0]))
										{
											sequenceName = seqPaths[0];
										}
										else if (part.hasSequence(str_sysSequenceName.String))
										{
											sequenceName = str_sysSequenceName.String;
										}
										else
										{
											sequenceName = "<no sequence>";
										}
									}
								}
								else
								{
									if (new_)
									{
										if (!part.hasSequence(seqPaths[0]))
										{
											String newSequenceName = seqPaths[0].Replace("New", "");
											if (part.hasSequence(newSequenceName))
											{
												sequenceName = newSequenceName;
												hasSequence = true;
												in_ = true;
											}
											else if (part.hasSequence(str_sysSequenceName.String))
											{
												sequenceName = str_sysSequenceName.String;
												hasSequence = true;
												in_ = true;
											}
										}
									}
									else if (in_2)
									{
										if (!part.hasSequence(seqPaths[0]))
										{
											String newSequenceName = seqPaths[0].Replace("In", "");
											if (part.hasSequence(newSequenceName))
											{
												sequenceName = newSequenceName;
												hasSequence = true;
												in_ = true;
											}
											else if (part.hasSequence(str_sysSequenceName.String))
											{
												sequenceName = str_sysSequenceName.String;
												hasSequence = true;
												in_ = true;
											}
										}
									}
									else if (del_)
									{
										if (!part.hasSequence(seqPaths[0]))
										{
											String newSequenceName = seqPaths[0].Replace("Del", "");
											if (part.hasSequence(newSequenceName))
											{
												sequenceName = newSequenceName;
												hasSequence = true;
												out_ = true;
											}
											else if (part.hasSequence(str_sysSequenceName.String))
											{
												sequenceName = str_sysSequenceName.String;
												hasSequence = true;
												out_ = true;
											}
										}
									}
									else if (out_2)
									{
										if (!part.hasSequence(seqPaths[0]))
										{
											String newSequenceName = seqPaths[0].Replace("Out", "");
											if (part.hasSequence(newSequenceName))
											{
												sequenceName = newSequenceName;
												hasSequence = true;
												out_ = true;
											}
											else if (part.hasSequence(str_sysSequenceName.String))
											{
												sequenceName = str_sysSequenceName.String;
												hasSequence = true;
												out_ = true;
											}
										}
									}
								}
							}


							AnimatorKeyFrameSerializer kf = null;
							// Alignment applies only when the part holds the full composite
							// sequence name. The base is put on that sequence's first frame, and
							// both maximum AABBs are compared. For Right, x = part max.x + base
							// max.x (e.g. 0.2 + 0.5 = 0.7); for Left, the two min.x values are
							// added.
							if (part.alignment != 0 && part.sequences.IndexOf(Str.create(ssSequence.Name)) != -1)
							{
								BaseObject left = editor.GetMainMeshAnimator().getPart(baseObjectName);
								MeshAnimationComponent srLeft = left.getEntity().GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
								srLeft.Animator().setSequence(Str.create(ssSequence.Name), SequenceSwitchType.Force);
								srLeft.Animator().setFrame(0);
								BaseObject leftBody = editor.GetMainMeshAnimator().getPart(part.name);
								if (left != null && leftBody != null)
								{
									Bounds leftBounds = left.calculateMaxAABB();
									Bounds leftBodyBounds = leftBody.calculateMaxAABB();

									kf = new AnimatorKeyFrameSerializer(0, part.name, Str.create(sequenceName), 6);
									ssSequence.addKeyFrame(kf);
									float xv;
									if (part.alignment == 1)
									{
										xv = leftBodyBounds.max.x + leftBounds.max.x;
									}
									else
									{
										xv = leftBodyBounds.min.x + leftBounds.min.x;
									}
									kf.Tweens.addItem().add("x", xv);
								}
							}

							if (kf == null)
							{
								// The depth is the second path segment, so "walk/3" gives 3 and
								// plain "walk" gives 6. int.Parse throws on a non-numeric segment.
								int depth = seqPaths.Length > 1 ? int.Parse(seqPaths[1]) : 6;
								kf = new AnimatorKeyFrameSerializer(0, part.name, Str.create(sequenceName), depth);
								ssSequence.addKeyFrame(kf);
							}

							if (hasSequence)
							{
								if (in_)
								{
									kf.Tweens.addItem().add("alpha", "0");
									// The fade is made of two alpha keyframes, one at frame 0 and
									// one at the composite's last frame. Example: a 20-frame
									// sequence fades in from alpha 0 at frame 0 to 1 at frame 19.
									AnimatorKeyFrameSerializer outKeyFrame = new AnimatorKeyFrameSerializer(ssSequence.getCompositeFrameCount() - 1, part.name, Str.create(sequenceName), seqPaths.Length > 1 ? int.Parse(seqPaths[1]) : 6);
									ssSequence.addKeyFrame(outKeyFrame);
									outKeyFrame.Tweens.addItem().add("alpha", "1");
								}

								if (out_)
								{
									kf.Tweens.addItem().add("alpha", "1");
									AnimatorKeyFrameSerializer outKeyFrame = new AnimatorKeyFrameSerializer(ssSequence.getCompositeFrameCount() - 1, part.name, Str.create(sequenceName), seqPaths.Length > 1 ? int.Parse(seqPaths[1]) : 6);
									ssSequence.addKeyFrame(outKeyFrame);
									outKeyFrame.Tweens.addItem().add("alpha", "0");
								}

								// Parts that have the sequence play and are visible at the part's
								// z offset, for example -0.0002 for "hero$up1". Parts without it
								// are stopped and hidden.
								kf.Tweens.addItem().add("z", part.z);
								kf.Commands.addItem().add("command", "play");
								kf.Commands.addItem().add("command", "visible");
							}
							else
							{
								kf.Commands.addItem().add("command", "stop");
								kf.Commands.addItem().add("command", "invisible");
							}
						}
					}
				}

				// The composite is added to the chosen atlas serializer, which mapToWrite already
				// holds, so it is written with that atlas.
				aSerializer.addObject(finalObject);
			}

			editor.ClearAll();
		}

		/// <summary>
		/// Rounds a camera list size up to a full set: 2–8 gives 8, 9–16 gives 16, above 16 gives
		/// 24, and 1 or less gives 1.
		/// </summary>
		public static int getCamerasCount(int arraySize)
		{
			if (arraySize > 1 && arraySize <= 8)
				return 8;

			if (arraySize > 8 && arraySize <= 16)
				return 16;

			if (arraySize > 16)
				return 24;

			return 1;
		}

		/// <summary>
		/// Returns the camera whose flipped frames can stand in for index, or -1 when there is
		/// none. Counts other than 8, 16 and 24 throw a LoadException, and an index beyond the
		/// table throws as well.
		/// </summary>
		public static int getMirrorCamera(int index, int count)
		{
			switch (count)
			{
				case 8:
					return mirrorCamera8[index];
				case 16:
					return mirrorCamera16[index];
				case 24:
					return mirrorCamera24[index];
				default: throw new LoadException("Invalid cameras count: " + count);
			}
		}

		/// <summary>
		/// For each mapping, reloads the original object into the editor and exports a copy under
		/// the target name and category. Reloading each time means every copy starts from the
		/// original. When hideIntoCategory is set, the original's category is changed to it.
		/// </summary>
		private static void mapObject(CompositeAnimatorEditor editor, AnimatorSerializer aSerializer, List<AnimatorMappingDataHolder> animatorMappingDataHolders, AnimatorObjectSerializer originalSerializer)
		{
			for (int i = 0; i < animatorMappingDataHolders.Count; i++)
			{
				editor.LoadAnimator(originalSerializer.Name);
				AnimatorObjectSerializer o = editor.ExportAnimator(animatorMappingDataHolders[i].myTargetName, animatorMappingDataHolders[i].myTargetCategory.String, false);
				if (!Str.isNullOrEmpty(animatorMappingDataHolders[i].myHideIntoCategory))
				{
					originalSerializer.Category = animatorMappingDataHolders[i].myHideIntoCategory.String;
				}

				aSerializer.addObject(o);
			}
		}

		/// <summary>
		/// Entry i is the mirror partner of camera i. The tables pair entries both ways (in the
		/// 8-camera table, 0↔4, 1↔3 and 5↔7), and -1 marks the two cameras in each table that have
		/// no partner.
		/// </summary>
		private static readonly int[] mirrorCamera8 = { 4, 3, -1, 1, 0, 7, -1, 5 };
		private static readonly int[] mirrorCamera16 = { 8, 7, 6, 5, -1, 3, 2, 1, 0, 15, 14, 13, -1, 11, 10, 9 };
		private static readonly int[] mirrorCamera24 = { 12, 11, 10, 9, 8, 7, -1, 5, 4, 3, 2, 1, 0, 23, 22, 21, 20, 19, -1, 17, 16, 15, 14, 13 };

		/// <summary>
		/// Groups the camera variants of one sequence of one object. The constructor links the
		/// helper to its object, setup records existing cameras, and addCamera creates new ones.
		/// addCamera relies on setup having run at least once to supply the sequence array.
		/// </summary>
		public class SequenceHelper
		{
			private readonly ActionList<AnimatorSequenceSerializer> mySequencesData = new ActionList<AnimatorSequenceSerializer>(8);
			private JsonSerializer.Array mySequences;

			public SequenceHelper(AnimatorObjectSerializer objSerializer, string sequenceName)
			{
				ObjSerializer = objSerializer;
				ObjSerializer.SequenceHelper = this;
				SequenceName = sequenceName;
			}

			/// <summary>
			/// Keeps the object's JSON sequence array for later addCamera calls and places the
			/// sequence into the camera slot.
			/// </summary>
			public void setup(JsonSerializer.Array sequences, int camera, AnimatorSequenceSerializer sequenceSerializer)
			{
				mySequences = sequences;
				mySequencesData.add(camera, sequenceSerializer);
			}

			/// <summary>
			/// Creates a sequence for the camera and adds it in three places: the object's JSON
			/// sequences, the object's SequenceSerializers, and this helper's camera slot.
			/// </summary>
			public JsonSerializer addCamera(int camera, string name, int FPS)
			{
				AnimatorSequenceSerializer s = new AnimatorSequenceSerializer(ObjSerializer, name, FPS);
				JsonSerializer jsonObj = s.Serializer;
				mySequences.addItem(jsonObj);
				mySequencesData.add(camera, s);
				ObjSerializer.SequenceSerializers.Add(s);
				return jsonObj;
			}

			public AnimatorObjectSerializer ObjSerializer { get; }

			public string SequenceName { get; set; }

			public ActionList<AnimatorSequenceSerializer> SequencesData
			{
				get { return mySequencesData; }
			}
		}

		/// <summary>
		/// Builds a horizontally mirrored copy of the source camera in the target slot, named
		/// "&lt;base&gt;/&lt;target&gt;". px becomes w − px. For unrotated frames u moves by cu and
		/// cu is negated (u 0.2, cu 0.1 becomes u 0.3, cu −0.1). For rotated frames the flip is
		/// applied to v and cv instead.
		/// </summary>
		private static void copyCameraFlipped(SequenceHelper sequenceHelper, ActionList<AnimatorSequenceSerializer> cameras, int source, int target)
		{
			// An empty source slot leaves the target empty. The copy loop fills that target on a
			// later pass.
			if (cameras.get(source) == null)
				return;

			string k = cameras.get(source).Name.Split('/')[0] + "/" + target;
			JsonSerializer sSequence = sequenceHelper.addCamera(target, k, cameras.get(source).FPS);
			sSequence.add("name", k);
			sSequence.add("fps", cameras.get(source).FPS);
			JsonSerializer.Array sfArr = cameras.get(source).Frames;
			JsonSerializer.Array tfArr = cameras.get(target).Frames;
			for (int i = 0; i < sfArr.size(); i++)
			{
				JsonSerializer sF = sfArr.getItem(i);
				JsonSerializer tF = tfArr.addItem();
				float px = sF.getFloat("px");
				float w = sF.getFloat("w");
				float py = sF.getFloat("py");
				float h = sF.getFloat("h");
				tF.add("w", w);
				tF.add("h", h);
				if (sF.getInt("r") == 1)
				{
					tF.add("px", w - px);
					tF.add("py", py);
					tF.add("r", 1);
					tF.add("u", sF.getFloat("u"));
					tF.add("v", sF.getFloat("v") + sF.getFloat("cv"));
					tF.add("cu", sF.getFloat("cu"));
					tF.add("cv", -sF.getFloat("cv"));
				}
				else
				{
					tF.add("px", w - px);
					tF.add("py", py);
					tF.add("u", sF.getFloat("u") + sF.getFloat("cu"));
					tF.add("v", sF.getFloat("v"));
					tF.add("cu", -sF.getFloat("cu"));
					tF.add("cv", sF.getFloat("cv"));
				}
			}
			cameras.get(target).isFlippedSequence = true;
		}

		/// <summary>
		/// Copies every frame of the source camera into a new sequence named
		/// "&lt;base&gt;/&lt;target&gt;". CopyCamera always points at the first real source:
		/// copying 0 into 1 and then 1 into 2 gives slot 2 CopyCamera = 0. Both slots are flagged
		/// for missed-camera processing.
		/// </summary>
		public static void copyCamera(SequenceHelper sequenceHelper, ActionList<AnimatorSequenceSerializer> cameras, int source, int target)
		{
			if (cameras.get(source) == null)
				return;

			string s = cameras.get(source).Name.Split('/')[0] + "/" + target;
			JsonSerializer jsonObj = sequenceHelper.addCamera(target, s, cameras.get(source).FPS);
			jsonObj.add("name", s);
			jsonObj.add("fps", cameras.get(source).FPS);
			JsonSerializer.Array sfArr = cameras.get(source).Frames;
			JsonSerializer.Array tfArr = jsonObj.addArray("frames");
			for (int i = 0; i < sfArr.size(); i++)
			{
				JsonSerializer sF = sfArr.getItem(i);
				JsonSerializer tF = tfArr.addItem();
				tF.add("px", sF.getFloat("px"));
				tF.add("py", sF.getFloat("py"));
				tF.add("w", sF.getFloat("w"));
				tF.add("h", sF.getFloat("h"));
				tF.add("r", sF.getInt("r"));
				tF.add("u", sF.getFloat("u"));
				tF.add("v", sF.getFloat("v"));
				tF.add("cu", sF.getFloat("cu"));
				tF.add("cv", sF.getFloat("cv"));
			}

			if (cameras.get(source).CopyCamera != -1)
			{
				cameras.get(target).CopyCamera = cameras.get(source).CopyCamera;
			}
			else
			{
				cameras.get(target).CopyCamera = source;
			}

			cameras.get(target).Frames = tfArr;
			cameras.get(source).NeedProcessMissedCameras = true;
			cameras.get(target).NeedProcessMissedCameras = true;
		}

		/// <summary>
		/// Returns -1 whenever ParseToInt throws, so a non-numeric segment simply means there is no
		/// camera.
		/// </summary>
		private static int parseCamera(string sequenceNamePart)
		{
			try
			{
				return NIMathUtils.ParseToInt(sequenceNamePart);
			}
			catch (Exception)
			{
				// ignored
			}

			return -1;
		}

		/// <summary>
		/// A spine atlas gets one object named after the atlas, with category "spine". Its content
		/// is not read here.
		/// </summary>
		private static void importSpineAnimatorFromJSON(AnimatorSerializer aSerializer)
		{
			AnimatorObjectSerializer o = new AnimatorObjectSerializer(aSerializer.Atlas, "spine", false, true);
			aSerializer.addObject(o);
		}

		/// <summary>
		/// JSON with a "meta" object is read as a TexturePacker mesh atlas; any other JSON becomes
		/// a spine animator. Either result is queued for writing.
		/// </summary>
		private static void importMeshAnimatorFromJSONs(string jsonFile, Str fileNameWithoutExt, string filePath, string atlasPath)
		{
			TextFile luaReader = new TextFile(jsonFile, Encoding.ASCII);
			string txt = luaReader.ReadAll();
			JsonSerializer json = new JsonSerializer();
			json.unSerialize(txt);
			AnimatorSerializer aSerializer;
			if (json.getObject("meta") != null)
			{
				aSerializer = new AnimatorSerializer(fileNameWithoutExt, atlasPath, AnimatorType.meshAnimator);
				importMeshAnimatorFromJSON_TexturePacker(json, aSerializer);
			}
			else
			{
				aSerializer = new AnimatorSerializer(fileNameWithoutExt, atlasPath, AnimatorType.spineAnimator);
				importSpineAnimatorFromJSON(aSerializer);
			}


			mapToWrite.set(aSerializer, filePath);
		}

		/// <summary>
		/// Adds one "path" entry to the atlas list for a generated animator file. Files that fail
		/// to validate, or that lack atlas, ver or format strings, are ignored. The path drops the
		/// six-character "MA.txt" suffix and the locale prefix. Example:
		/// "&lt;locale&gt;/Animation/units/heroMA.txt" becomes "Animation/units/hero".
		/// </summary>
		private static void processMeshAnimatorFile(string txtFile, string localePath, JsonSerializer.Array atlasesArray)
		{
			TextFile luaReader = new TextFile(txtFile);
			string txt = luaReader.ReadAll();
			JsonSerializer json = new JsonSerializer();
			json.unSerialize(txt);
			if (!json.validate() || json.getString("atlas") == null || json.getString("ver") == null || json.getString("format") == null)
				return;
			string atlas = json.getString("atlas");

			if (string.IsNullOrEmpty(atlas))
			{
				// An empty atlas name falls back to the file name without its last two characters
				// ("heroMA" gives "hero"). If that is empty, no entry is added.
				atlas = Path.GetFileNameWithoutExtension(txtFile);
				if (string.IsNullOrEmpty(atlas))
					return;
				atlas = atlas.Substring(0, atlas.Length - 2);
			}
			txtFile = txtFile.Substring(0, txtFile.Length - 6);
			if (string.IsNullOrEmpty(txtFile))
				return;
			txtFile = txtFile.Replace(localePath + "/", string.Empty);
			JsonSerializer item = atlasesArray.addItem();
			item.add("path", txtFile);
		}

		/// <summary>
		/// Nodes whose pivot and offset the point conversion reads. Each push before a nested
		/// import is matched by a pop after it.
		/// </summary>
		private static readonly ObjectStack<JsonSerializer> myNodesStack = new ObjectStack<JsonSerializer>();

		/// <summary>
		/// Converts the "pos" children of one moving part into points. The points are placed
		/// relative to the node on top of myNodesStack, which is the enclosing animation or image,
		/// not the part itself. Example: x = 150, parent px 0.5 and ox 0.1 give 1.5 − 0.5 − 0.1 =
		/// 0.9. Missing x or y count as 0. Angles are negated and turned into degrees.
		/// </summary>
		private static void importSplineAnimatorFromXMLsMovingPart(JsonSerializer serializer, XmlNode movingPart, Texture2D tex)
		{
			JsonSerializer.Array points = serializer.addArray("points");

			XmlNodeList movingPartChild = movingPart.ChildNodes;
			bool nestedPartsDone = false;
			for (int j = 0; j < movingPartChild.Count; j++)
			{
				XmlNode midChild = movingPartChild.Item(j);
				if (midChild == null)
					continue;
				if (midChild.Name == "pos")
				{
					XmlAttributeCollection vPosAttributes = midChild.Attributes;
					if (vPosAttributes != null)
					{
						JsonSerializer parent = myNodesStack.value();
						float px = parent.getFloat("px");
						float pivotY = parent.getFloat("h") - parent.getFloat("py");
						float ox = parent.getFloat("ox");
						float oy = parent.getFloat("oy");

						JsonSerializer point = points.addItem();
						if (vPosAttributes["time"]!=null && !string.IsNullOrEmpty(vPosAttributes["time"].Value))
							point.add("t", NIMathUtils.ParseToFloat(vPosAttributes["time"].Value));
						if (vPosAttributes["x"]!=null && !string.IsNullOrEmpty(vPosAttributes["x"].Value))
							point.add("x", NIMathUtils.ParseToFloat(vPosAttributes["x"].Value)/100 - px - ox);
						else
						{
							point.add("x", - px - ox);
						}
						if (vPosAttributes["y"]!=null && !string.IsNullOrEmpty(vPosAttributes["y"].Value))
							point.add("y", -NIMathUtils.ParseToFloat(vPosAttributes["y"].Value)/100 + pivotY + oy);
						else
						{
							point.add("y", pivotY + oy);
						}

						if (vPosAttributes["angle"]!=null && !string.IsNullOrEmpty(vPosAttributes["angle"].Value))
							point.add("r", -NIMathUtils.ParseToFloat(vPosAttributes["angle"].Value) * Mathf.Rad2Deg);
						if (vPosAttributes["scaleX"]!=null && !string.IsNullOrEmpty(vPosAttributes["scaleX"].Value))
							point.add("sX", NIMathUtils.ParseToFloat(vPosAttributes["scaleX"].Value));
						if (vPosAttributes["scaleY"]!=null && !string.IsNullOrEmpty(vPosAttributes["scaleY"].Value))
							point.add("sY", NIMathUtils.ParseToFloat(vPosAttributes["scaleY"].Value));
						if (vPosAttributes["alpha"]!=null && !string.IsNullOrEmpty(vPosAttributes["alpha"].Value))
							point.add("a", NIMathUtils.ParseToFloat(vPosAttributes["alpha"].Value));
					}
				}
				else if (midChild.Name == "movingPart" && !nestedPartsDone)
				{
					// The nested import walks every movingPart child of this node at once. The
					// flag stops a second movingPart child from repeating that work.
					nestedPartsDone = true;
					myNodesStack.push(serializer);
					importSplineAnimatorFromXMLsAnimation(serializer, movingPart, tex);
					myNodesStack.pop();
				}
			}
		}

		/// <summary>
		/// Turns each movingPart child into an image. The "texture" attribute holds six
		/// colon-separated numbers: x, y, width, height, offsetX and offsetY. The pivot uses the
		/// same flipped-y convention as the mesh reader. Example: height 80 and centerY 20 with no
		/// offset give py = 0.8 − 0.2 = 0.6. UVs divide by the loaded texture's size, so tex must
		/// be loaded.
		/// </summary>
		private static void importSplineAnimatorFromXMLsAnimation(JsonSerializer jsonAnimation, XmlNode animation, Texture2D tex)
		{
			JsonSerializer.Array images = jsonAnimation.addArray("images");

			XmlNodeList movingPart = animation.ChildNodes;
			for (int i = 0; i < movingPart.Count; i++)
			{
				XmlNode movingPartInfo = movingPart.Item(i);
				if (movingPartInfo == null || movingPartInfo.Name != "movingPart")
					continue;

				XmlAttributeCollection vPatts = movingPartInfo.Attributes;
				if (vPatts == null)
				{
					continue;
				}

				JsonSerializer image = images.addItem();
				float texX = 0.0f;
				float texY = 0.0f;
				float imageWidth = 0.0f;
				float imageHeight = 0.0f;
				float offsetX = 0.0f;
				float offsetY = 0.0f;
				if (vPatts["texture"] != null)
				{
					String[] values = vPatts["texture"].Value.Split(':');
					texX = NIMathUtils.ParseToFloat(values[0]);
					texY = NIMathUtils.ParseToFloat(values[1]);
					imageWidth = NIMathUtils.ParseToFloat(values[2]);
					imageHeight = NIMathUtils.ParseToFloat(values[3]);
					offsetX = NIMathUtils.ParseToFloat(values[4]);
					offsetY = NIMathUtils.ParseToFloat(values[5]);
				}

				image.add("ox", offsetX / 100);
				image.add("oy", offsetY / 100);

				if (vPatts["name"] != null && !string.IsNullOrEmpty(vPatts["name"].Value))
					image.add("name", vPatts["name"].Value);

				if (vPatts["moving_type"] != null && !string.IsNullOrEmpty(vPatts["moving_type"].Value))
					image.add("type", vPatts["moving_type"].Value);

				if (vPatts["order"] != null && !string.IsNullOrEmpty(vPatts["order"].Value))
					image.add("order", NIMathUtils.ParseToInt(vPatts["order"].Value));

				if (vPatts["centerX"] != null && !string.IsNullOrEmpty(vPatts["centerX"].Value))
					image.add("px", NIMathUtils.ParseToFloat(vPatts["centerX"].Value) / 100 - offsetX / 100);
				else
				{
					image.add("px", 0 - offsetX / 100);
				}

				if (vPatts["centerY"] != null && !string.IsNullOrEmpty(vPatts["centerY"].Value))
					image.add("py", imageHeight / 100 - NIMathUtils.ParseToFloat(vPatts["centerY"].Value)/100 + offsetY/100);
				else
				{
					image.add("py", imageHeight / 100 + offsetY / 100);
				}

				image.add("w", imageWidth / 100);
				image.add("h", imageHeight / 100);

				float atlTexU = (texX) / tex.width;
				float atlTexV = (tex.height - imageHeight - texY) / tex.height;
				float atlTexSizeU = (imageWidth / tex.width);
				float atlTexSizeV = (imageHeight / tex.height);
				image.add("u", atlTexU);
				image.add("v", atlTexV);
				image.add("cu", atlTexSizeU);
				image.add("cv", atlTexSizeV);

				// Each image then reads its own points and nested parts, with the enclosing node
				// still on top of myNodesStack.
				importSplineAnimatorFromXMLsMovingPart(image, movingPartInfo, tex);
			}
		}

		/// <summary>
		/// Reads an .aml spline animation. The texture is loaded from the folder path relative to
		/// the locale. The first "root" element's Animation children supply name, time and optional
		/// pivot, and pivotY is negated. The serializer is queued for writing only when a root
		/// element exists.
		/// </summary>
		private static void importSplineAnimatorFromXMLs(string localePath, string xmlFile, string directory, Str fileNameWithoutExt, string filePath)
		{
			if (directory == null)
				return;
			string loc = directory.Replace(localePath + "/", string.Empty);
			Texture2D tex = GameContext.resourceManager.GetResource<Texture2D>(Str.create(loc + "/" + fileNameWithoutExt.String)).GetObject();
			TextFile luaReader = new TextFile(xmlFile, Encoding.ASCII);
			string txt = luaReader.ReadAll();
			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, external entities and DTDs referenced by the XML are not fetched
			// while the document loads.
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(txt);
			XmlNodeList root = xmlDoc.GetElementsByTagName("root");
			if (root.Count == 0)
				return;

			AnimatorSerializer aSerializer = new AnimatorSerializer(fileNameWithoutExt, directory + "/" + fileNameWithoutExt.String, AnimatorType.splineAnimator);
			XmlNode spinePartsRoot = root.Item(0);
			if (spinePartsRoot != null)
			{
				JsonSerializer.Array animations = aSerializer.Animations;
				XmlNodeList rootChild = spinePartsRoot.ChildNodes;
				for (int i = 0; i < rootChild.Count; i++)
				{
					XmlNode animation = rootChild.Item(i);
					if (animation == null || animation.Name != "Animation")
						continue;

					XmlAttributeCollection atts = animation.Attributes;
					if (atts == null)
						continue;

					JsonSerializer jsonAnimation = animations.addItem();
					jsonAnimation.add("name", atts["id"].Value);
					jsonAnimation.add("t", NIMathUtils.ParseToFloat(atts["time"].Value));

					if (atts["pivotX"] != null && !string.IsNullOrEmpty(atts["pivotX"].Value))
						jsonAnimation.add("px", NIMathUtils.ParseToFloat(atts["pivotX"].Value) / 100);

					if (atts["pivotY"] != null && !string.IsNullOrEmpty(atts["pivotY"].Value))
						jsonAnimation.add("py", -NIMathUtils.ParseToFloat(atts["pivotY"].Value) / 100);

					myNodesStack.push(jsonAnimation);
					importSplineAnimatorFromXMLsAnimation(jsonAnimation, animation, tex);
					myNodesStack.pop();
				}
				mapToWrite.set(aSerializer, filePath);
			}
		}

		/// <summary>
		/// List rebuilds queued by importAnimation. They run after the MA.txt files are written, so
		/// each list includes the new files.
		/// </summary>
		private static readonly List<ActionCallback> PrepareMeshAnimatorTxtDelegate = new List<ActionCallback>();
		public static void prepareEngineOneFrameAnimators()
		{
			foreach (string dir in Directory.GetDirectories("Assets/Engine/Resources", "*.*", SearchOption.TopDirectoryOnly))
			{
				prepareOneFrameAnimators(dir.Replace("\\", "/"));
			}
		}
		public static void prepareOneFrameAnimators()
		{
			foreach (string dir in Directory.GetDirectories("Assets/Resources", "*.*", SearchOption.TopDirectoryOnly))
			{
				prepareOneFrameAnimators(dir.Replace("\\", "/"));
			}
		}
		/// <summary>
		/// For each PNG under Animation that has no .aml, writes a TexturePacker-style JSON with
		/// one untrimmed full-size frame, a centred pivot and a "tempJson" flag. The .json branch
		/// of importAnimation can then import single images. A JSON already flagged tempJson is
		/// deleted and rebuilt, and other JSON files are left alone.
		/// </summary>
		private static void prepareOneFrameAnimators(string localePath)
		{
			string path = localePath + "/Animation";
			if (!Directory.Exists(path))
				return;

			foreach (string fromAbs in Directory.GetFiles(path, "*.png", SearchOption.AllDirectories))
			{
				string from = fromAbs.Replace("\\", "/");
				string folder = FileExplorerLauncher.getDirectoryName(from);
				Str name = Str.create(FileExplorerLauncher.getFileNameWithoutExtension(from));
				if (File.Exists(folder + "/" + name + ".aml"))
				{
					continue;
				}

				string jsonFile = folder + "/" + name + ".json";

				bool findAtlas = !File.Exists(jsonFile);
				if (!findAtlas)
				{
					TextFile luaReader = new TextFile(jsonFile, Encoding.ASCII);
					string txt = luaReader.ReadAll();
					JsonSerializer json = new JsonSerializer();
					json.unSerialize(txt);
					findAtlas = json.getBool("tempJson");
					if (findAtlas)
					{
						File.Delete(jsonFile);
					}
				}

				if (findAtlas)
				{
					string texName = folder.Replace(localePath + "/", "");
					Str sourcePath = Str.create(texName + "/" + name);
					ResourceHandle<Texture2D> sourceTexture = GameContext.resourceManager.GetResource<Texture2D>(sourcePath);
					// When the texture can't be loaded nothing is written, and any temporary JSON
					// deleted above stays deleted.
					if (sourceTexture == null)
					{
						Debug.LogError("cannot load texture: " + sourcePath);
						continue;
					}

					JsonSerializer jsonObject = new JsonSerializer();
					TextFile luaReader = new TextFile(jsonFile, Encoding.ASCII);
					
					jsonObject.add("tempJson", true);
					
					JsonSerializer f = jsonObject.addArray("frames").addItem();
					string[] fExploded = folder.Split('/');
					string plainName = fExploded[fExploded.Length - 1];


					string fn;
					// Without an underscore "_idle0" is appended, so the importer sees an object
					// and a sequence. Example: folder "units" with "hero.png" gives
					// "units/hero_idle0", which parses as object "hero" with sequence "idle0".
					if (name.String.Contains("_"))
						fn = plainName + "/" + name;
					else
					{
						fn = plainName + "/" + name + "_idle0";
					}

					f.add("filename", fn);


					int width = sourceTexture.GetObject().width;
					int height = sourceTexture.GetObject().height;
					JsonSerializer frameSerializer = f.addObject("frame");
					frameSerializer.add("x", 0);
					frameSerializer.add("y", 0);
					frameSerializer.add("w", width);
					frameSerializer.add("h", height);
					f.add("rotated", false);

					JsonSerializer spriteSourceSize = f.addObject("spriteSourceSize");
					spriteSourceSize.add("x", 0);
					spriteSourceSize.add("y", 0);
					spriteSourceSize.add("w", width);
					spriteSourceSize.add("h", height);
					JsonSerializer sourceSize = f.addObject("sourceSize");
					sourceSize.add("w", width);
					sourceSize.add("h", height);
					JsonSerializer pivot = f.addObject("pivot");
					pivot.add("x", 0.5f);
					pivot.add("y", 0.5f);
					JsonSerializer meta = jsonObject.addObject("meta");
					meta.add("image", name + ".png");

					JsonSerializer metaSize = meta.addObject("size");
					metaSize.add("w", width);
					metaSize.add("h", height);

					luaReader.WriteAll(jsonObject.serialize());
				}
			}
		}
		/// <summary>
		/// Binds one file path to its own callback, so each deferred call processes its own file.
		/// </summary>
		private static ActionCallback createDelegate(string f, string localePath, JsonSerializer.Array atlasesArray)
		{
			return new ActionCallback(delegate
			{
				processMeshAnimatorFile(f, localePath, atlasesArray);
			});
		}

		/// <summary>
		/// Rebuilds the folder's atlas list from every .txt below path, skipping the two list files
		/// themselves. Files under the common custom folder are processed after all others, so
		/// their entries come last. The list goes to engineMeshAnimator.txt for engine folders and
		/// meshAnimator.txt otherwise, replacing any existing file.
		/// </summary>
		private static void prepareMeshAnimatorTxt(string path, string localePath, bool global)
		{
			JsonSerializer json = new JsonSerializer();
			JsonSerializer.Array atlasesArray = json.addArray("atlases");
			List<ActionCallback> customAtlases = new List<ActionCallback>();
			foreach (string f in Directory.GetFiles(path, "*.txt", SearchOption.AllDirectories))
			{
				if (f.Contains("meshAnimator.txt")|| f.Contains("engineMeshAnimator.txt"))
				{
					continue;
				}
				var f2 = f.Replace("\\", "/");
				if (!f2.StartsWith("Assets/Resources/Common/Animation/custom"))
				{
					processMeshAnimatorFile(f2, localePath, atlasesArray);
				}
				else
				{
					customAtlases.Add(createDelegate(f2, localePath, atlasesArray));
				}
			}

			for (int i = 0; i < customAtlases.Count; i++)
			{
				customAtlases[i]();
			}

			string atlasName;
			if (global)
			{
				atlasName = "/engineMeshAnimator.txt";
			}
			else
			{
				atlasName = "/meshAnimator.txt";
			}

			string file = path + atlasName;
			if (File.Exists(file))
			{
				File.Delete(file);
			}

			TextFile luaReader = new TextFile(file);
			luaReader.WriteAll(json.serialize());
		}

		/// <summary>
		/// For every file under Animation, the stale "&lt;name&gt;MA.txt" is deleted and the reader
		/// for the extension is called. Example: ".../units/hero.json" gives output
		/// ".../units/heroMA.txt" and atlas path "Animation/units/hero". Other extensions produce
		/// nothing. With processSources false, only the list rebuild is queued.
		/// </summary>
		private static void importAnimation(string localePath, bool global, bool processSources = true)
		{
			string path = localePath + "/Animation";
			if (!Directory.Exists(path))
				return;

			if (processSources)
			{
				foreach (string file in Directory.GetFiles(path, "*.*", SearchOption.AllDirectories))
				{
					string fp = file.Replace("\\", "/");
					string folder = FileExplorerLauncher.getDirectoryName(fp);
					Str name = Str.create(FileExplorerLauncher.getFileNameWithoutExtension(fp));
					string filePath = folder + "/" + name.String + "MA.txt";
					string atlasPath = folder.Replace(localePath + "/", string.Empty) + "/" + name.String;
					if (File.Exists(filePath))
					{
						File.Delete(filePath);
					}

					if (fp.EndsWith(".lua"))
					{
						importMeshAnimatorFromLua(fp, name, filePath, atlasPath);
					}
					else if (fp.EndsWith(".tpsheet"))
					{
						importMeshAnimatorFromTPSheet(fp, name, filePath, atlasPath);
					}
					else if (fp.EndsWith(".json"))
					{
						importMeshAnimatorFromJSONs(fp, name, filePath, atlasPath);
					}
					else if (fp.EndsWith(".aml"))
					{
						importSplineAnimatorFromXMLs(localePath, fp, folder, name, filePath);
					}
				}
			}
			PrepareMeshAnimatorTxtDelegate.Add(delegate
			{
				prepareMeshAnimatorTxt(path, localePath, global);
			});
		}

		private static readonly Str strConfigMeshAnimatorMapping = Str.create("Config/meshAnimatorMapping");

		private static readonly Dictionary<Str, List<AnimatorMappingDataHolder>> MAPPING_REGISTRY = new Dictionary<Str, List<AnimatorMappingDataHolder>>();
		/// <summary>
		/// Engine folders are imported as one run, so composites and objects may span folders. The
		/// run order is: clear state, import all folders, build composites, write files, then
		/// rebuild the atlas lists.
		/// </summary>
		public static void importEngineAnimation(bool processSources = true)
		{
			PrepareMeshAnimatorTxtDelegate.Clear();
			toRename.Clear();
			mapToWrite.clear();
			toRenameSerializer.Clear();
			compositesMap.Clear();
			objectsMap.Clear();
			foreach (string dir in Directory.GetDirectories("Assets/Engine/Resources", "*.*", SearchOption.TopDirectoryOnly))
			{
				importAnimation(dir.Replace("\\", "/"), true, processSources);
			}
			postProcessForComposites();
			foreach (KeyValueMap<AnimatorSerializer, string>.MapEntry item in mapToWrite)
			{
				AnimatorSerializer aSerializer = item.Key;
				string filePath = item.Value;
				aSerializer.writeToFile(filePath, false);
			}

			for (int i = 0; i < PrepareMeshAnimatorTxtDelegate.Count; i++)
			{
				PrepareMeshAnimatorTxtDelegate[i]();
			}
		}

		/// <summary>
		/// Same sequence for one application folder. The state is cleared first, so composites
		/// never span two application folders.
		/// </summary>
		private static void _importApplicationAnimation(string folder, bool processSources = true)
		{
			PrepareMeshAnimatorTxtDelegate.Clear();
			toRename.Clear();
			mapToWrite.clear();
			toRenameSerializer.Clear();
			compositesMap.Clear();
			objectsMap.Clear();
			importAnimation(folder.Replace("\\", "/"), false, processSources);
			postProcessForComposites();
			foreach (KeyValueMap<AnimatorSerializer, string>.MapEntry item in mapToWrite)
			{
				AnimatorSerializer aSerializer = item.Key;
				string filePath = item.Value;
				aSerializer.writeToFile(filePath, false);
			}

			for (int i = 0; i < PrepareMeshAnimatorTxtDelegate.Count; i++)
			{
				PrepareMeshAnimatorTxtDelegate[i]();
			}
		}

		public static void importApplicationAnimation(bool processSources = true)
		{
			foreach (string folder in Directory.GetDirectories("Assets/Resources", "*.*", SearchOption.TopDirectoryOnly))
			{
				_importApplicationAnimation(folder, processSources);
			}
		}

		/// <summary>
		/// Imports the engine folders first, then each application folder.
		/// </summary>
		public static void importAnimation(bool processSources = true)
		{
			importEngineAnimation(processSources);
			importApplicationAnimation(processSources);
		}

		/// <summary>
		/// Sequence name prefixes from Config/sequenceDictionary. They are used only to log unusual
		/// names.
		/// </summary>
		private static readonly ActionList<string> SEQUENCE_DICTIONARY = new ActionList<string>(8);

		/// <summary>
		/// Prefix match against each dictionary entry. Example: the entry "walk" accepts
		/// "walkFast".
		/// </summary>
		private static bool checkSequenceName(Str sequenceName)
		{
			for (int i = 0; i < SEQUENCE_DICTIONARY.size(); i++)
			{
				if (sequenceName.String.StartsWith(SEQUENCE_DICTIONARY.get(i)))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Loads the sequence-name prefixes, then the animator mappings. Each animatorMapping entry
		/// becomes a holder stored under its source name, and one name may hold several mappings.
		/// If the mapping config is missing, the method returns after the dictionary has been
		/// loaded.
		/// </summary>
		public static void loadMappingRegistry()
		{
			JsonSerializer sequenceDictionary = JsonSerializer.createFromTextFile(Str.create("Config/sequenceDictionary"));
			if (sequenceDictionary != null)
			{
				JsonSerializer.Array sequences = sequenceDictionary.getArray("sequences");
				if (sequences != null)
				{
					for (int j = 0; j < sequences.size(); j++)
					{
						JsonSerializer obj = sequences.getItem(j);
						SEQUENCE_DICTIONARY.add(obj.getString("name"));
					}
				}
			}

			JsonSerializer json = JsonSerializer.createFromTextFile(strConfigMeshAnimatorMapping, false);
			if (json == null)
				return;
			JsonSerializer.Array animatorMappingArray = json.getArray("animatorMapping");

			for (int i = 0; i < animatorMappingArray.size(); i++)
			{
				Str name = animatorMappingArray.getItem(i).getStr("name");
				Str targetName = animatorMappingArray.getItem(i).getStr("targetName");
				Str targetCategory = animatorMappingArray.getItem(i).getStr("targetCategory");
				Str hideIntoCategory = animatorMappingArray.getItem(i).getStr("hideIntoCategory");

				// The sequence map comes from the top-level "sequences" array, so each holder gets
				// its own map with the same pairs.
				JsonSerializer.Array sequencesArray = json.getArray("sequences");
				KeyValueMap<Str, Str> sequences = null;
				if (sequencesArray != null)
				{
					sequences = new KeyValueMap<Str, Str>();

					for (int j = 0; j < sequencesArray.size(); j++)
					{
						sequences.set(sequencesArray.getItem(j).getStr("name"), sequencesArray.getItem(j).getStr("targetName"));
					}
				}

				if (!MAPPING_REGISTRY.ContainsKey(name))
				{
					MAPPING_REGISTRY.Add(name, new List<AnimatorMappingDataHolder>());
				}

				MAPPING_REGISTRY[name].Add(new AnimatorMappingDataHolder(name, targetName, targetCategory, hideIntoCategory, sequences));
			}
		}
	}
}
