/*
 * Keeps the icon tool's camera, lights and icon options in an unmanaged struct made with
 * AllocHGlobal, while the managed objects (mesh, animation, old icon, light lists, batch queue)
 * live in a BackendState reached through a GCHandle. Create must come before any other call, and
 * Destroy frees the handle and then the memory. Every setter that changes the view marks it dirty,
 * and Update redraws through Draw only when the view is dirty or the window changed size. MakeIcon
 * draws the same view larger, keys out the chroma colour, adds an outline and averages down to the
 * icon. Layouts save and restore these settings as text, and a batch queue turns one mesh per
 * UpdateBatch into a .tga beside it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using GAME;

namespace BitmapCreator
{
	// What can't live in the unmanaged Backend: the mesh, lights, old icon and the batch list.
	public class BackendState
	{
		/// <summary>
		/// Null until a LoadMesh succeeds; Draw and AutoZoom skip their work while it is null.
		/// </summary>
		public MeshFile mesh;
		/// <summary>
		/// Cleared by each LoadMesh, and set to null by a LoadAnimation that fails.
		/// </summary>
		public AnimFile anim;
		/// <summary>
		/// Owned here: each LoadMesh disposes the previous one and Destroy disposes the last;
		/// GetOldIcon returns this same object.
		/// </summary>
		public Bitmap oldIcon;
		/// <summary>
		/// Parallel to lightColors: index i of both lists is one light, and every add, remove or
		/// load keeps their counts equal and at least one.
		/// </summary>
		public List<Vec3> lightDirections = new List<Vec3>();
		public List<System.Drawing.Color> lightColors = new List<System.Drawing.Color>();
		public Queue<string> batch = new Queue<string>();
	}

	// The tool's backend: camera, lights, options and icon making; drawing goes through the GAME stand-in.
	public unsafe struct Backend
	{
		/// <summary>
		/// A struct used through a pointer may hold no managed references, so the BackendState sits
		/// behind a GCHandle stored as an IntPtr.
		/// </summary>
		IntPtr handle;
		HwndWindow* window;
		/// <summary>
		/// The point the camera turns around; panning moves it and AutoZoom puts it at the mesh
		/// centre.
		/// </summary>
		Vec3 target;
		/// <summary>
		/// frame is fractional and stays within 0..Frames of the current animation.
		/// </summary>
		float xRot, yRot, zoom, frame;
		Vec3 copiedTarget;
		float copiedXRot, copiedYRot, copiedZoom;
		bool hasCopiedCamera;
		/// <summary>
		/// Index into the light lists used by SelectPixel, the colour methods and RemoveLight; it
		/// is the last light after any add, remove or layout load.
		/// </summary>
		int currentLight;
		/// <summary>
		/// Icon sizes are pixels, cellSize is pixels per cell, and chromaKey is a packed ARGB
		/// colour.
		/// </summary>
		int iconWidth, iconHeight, cellSize, borderWidth, backAlpha, chromaKey;
		bool shadows, autoZoom, dirty;
		/// <summary>
		/// Size of the last drawn view, compared with the window so that a resize forces a redraw.
		/// </summary>
		int viewWidth, viewHeight;

		public BackendState State
		{
			get { return (BackendState)GCHandle.FromIntPtr(handle).Target; }
		}

		public static Backend* Create(HwndWindow* window)
		{
			// AllocHGlobal memory is not zeroed, so the struct is overwritten with a default value
			// before any field is set.
			Backend* b = (Backend*)Marshal.AllocHGlobal(sizeof(Backend));
			*b = new Backend();
			// The handle keeps the BackendState alive, since the collector does not see a
			// reference stored in unmanaged memory.
			b->handle = GCHandle.ToIntPtr(GCHandle.Alloc(new BackendState()));
			b->window = window;
			b->xRot = 0.6f;
			b->yRot = 0.35f;
			b->zoom = 5;
			b->iconWidth = 32;
			b->iconHeight = 64;
			b->cellSize = 32;
			b->borderWidth = 2;
			b->backAlpha = 128;
			b->chromaKey = System.Drawing.Color.FromArgb(64, 64, 80).ToArgb();
			b->shadows = b->autoZoom = b->dirty = true;
			// AddLight reads State, so it must run after the handle is stored; it gives the
			// backend its first light.
			b->AddLight();
			return b;
		}

		public static void Destroy(Backend* b)
		{
			if (b == null)
				return;
			// The old icon is disposed through State before the handle is freed, and the memory
			// goes last; the pointer must not be used after this call.
			GCHandle h = GCHandle.FromIntPtr(b->handle);
			if (b->State.oldIcon != null)
				b->State.oldIcon.Dispose();
			h.Free();
			Marshal.FreeHGlobal((IntPtr)b);
		}

		// Plays the animation and redraws the setup view when something changed; true when it redrew.
		public bool Update(float elapsedMilliseconds)
		{
			AnimFile anim = State.anim;
			if (anim != null && State.mesh != null && anim.Frames > 1)
			{
				// Example: at 30 fps a 40 ms step adds 1.2 frames, and with 10 frames 9.5 wraps to
				// 0.7.
				frame = (frame + elapsedMilliseconds * anim.Fps / 1000f) % anim.Frames;
				dirty = true;
			}
			// When nothing changed and the window kept its size, no drawing happens and the method
			// returns false.
			if (!dirty && viewWidth == window->GetWidth() && viewHeight == window->GetHeight())
				return false;
			viewWidth = window->GetWidth();
			viewHeight = window->GetHeight();
			window->Present(Draw(viewWidth, viewHeight));
			dirty = false;
			return true;
		}

		Bitmap Draw(int width, int height)
		{
			Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				// The background is filled with the chroma key so MakeIcon can tell empty pixels
				// from drawn ones.
				g.Clear(System.Drawing.Color.FromArgb(chromaKey));
				if (State.mesh != null)
					Render.DrawMesh(g, State.mesh, State.anim, frame, target, xRot, yRot, zoom, width, height, State.lightDirections, State.lightColors, shadows, false);
			}
			return bitmap;
		}

		// The icon from the current view: drawn larger, chroma key pixels become background (Back Alpha),
		// a black outline Border Width pixels wide goes round the object, then it is averaged down.
		public Bitmap MakeIcon()
		{
			// Supersampling factor from 1 to 4, chosen so the larger side stays at most 1024 where
			// possible: a 32 by 64 icon gets min(4, 1024/64) = 4 and is drawn at 128 by 256, a
			// 300-wide icon gets 3, and a side over 1024 gets 1.
			int f = Math.Max(1, Math.Min(4, 1024 / Math.Max(iconWidth, iconHeight)));
			int w = iconWidth, h = iconHeight, bw = w * f;
			int[] big = new int[bw * h * f];
			using (Bitmap bitmap = Draw(bw, h * f))
			{
				BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bw, h * f), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				Marshal.Copy(data.Scan0, big, 0, big.Length);
				bitmap.UnlockBits(data);
			}
			// cover holds, per icon pixel, the share of its f*f samples that differ from the key;
			// rgb sums the colours of those samples.
			float[] cover = new float[w * h];
			float[] rgb = new float[w * h * 3];
			for (int y = 0; y < h * f; y++)
				for (int x = 0; x < bw; x++)
				{
					// Sample (x, y) falls into icon pixel (x/f, y/f); only the RGB parts are
					// compared, so alpha never decides.
					int c = big[y * bw + x], i = (y / f) * w + x / f;
					if ((c & 0xFFFFFF) == (chromaKey & 0xFFFFFF))
						continue;
					// With f = 4 each sample adds 1/16, so 8 drawn samples make cover 0.5.
					cover[i] += 1f / (f * f);
					rgb[i * 3] += (c >> 16) & 255;
					rgb[i * 3 + 1] += (c >> 8) & 255;
					rgb[i * 3 + 2] += c & 255;
				}
			int[] icon = new int[w * h];
			int r = borderWidth;
			for (int i = 0; i < w * h; i++)
			{
				int x = i % w, y = i / w;
				bool border = false;
				// Only pixels under half covered are searched; such a pixel becomes outline when
				// some pixel inside the icon within distance r (dx² + dy² <= r²) is at least half
				// covered. With r = 2 the offset (1, 1) counts and (2, 1) does not, and r = 0
				// finds nothing.
				for (int dy = -r; dy <= r && !border && cover[i] < 0.5f; dy++)
					for (int dx = -r; dx <= r && !border; dx++)
						border = dx * dx + dy * dy <= r * r && x + dx >= 0 && x + dx < w && y + dy >= 0 && y + dy < h && cover[i + dy * w + dx] >= 0.5f;
				// Outline pixels blend with opaque black, the others with the key colour at Back
				// Alpha.
				int back = border ? unchecked((int)0xFF000000) : (backAlpha << 24) | (chromaKey & 0xFFFFFF);
				// n is the number of drawn samples used to average rgb; when n is 0, c is 0 too,
				// so only the background remains.
				float n = cover[i] * f * f, c = cover[i];
				// Each channel is c times the sample average plus (1 - c) times the background:
				// with c = 0.25 and Back Alpha 128, alpha is 255*0.25 + 128*0.75 = 159.75, stored
				// as 159.
				int a = (int)(255 * c + ((back >> 24) & 255) * (1 - c));
				int red = (int)((n > 0 ? rgb[i * 3] / n : 0) * c + ((back >> 16) & 255) * (1 - c));
				int green = (int)((n > 0 ? rgb[i * 3 + 1] / n : 0) * c + ((back >> 8) & 255) * (1 - c));
				int blue = (int)((n > 0 ? rgb[i * 3 + 2] / n : 0) * c + (back & 255) * (1 - c));
				icon[i] = (a << 24) | (red << 16) | (green << 8) | blue;
			}
			Bitmap result = new Bitmap(w, h, PixelFormat.Format32bppArgb);
			BitmapData bits = result.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			Marshal.Copy(icon, 0, bits.Scan0, icon.Length);
			result.UnlockBits(bits);
			// SaveIcon and the form's tick both dispose the bitmap they get from here.
			return result;
		}

		// Loads a mesh and its old icon (the .tga of the same name beside it, if any).
		public bool LoadMesh(string path)
		{
			// On failure nothing changes, and the current mesh stays loaded.
			MeshFile mesh = MeshFile.Load(path);
			if (mesh == null)
				return false;
			State.mesh = mesh;
			// The animation and frame are reset, so an animation has to be loaded after its mesh.
			State.anim = null;
			frame = 0;
			if (State.oldIcon != null)
				State.oldIcon.Dispose();
			// Tga.Load gives null when there is no .tga beside the mesh, and the icon size getters
			// then report 0.
			State.oldIcon = Tga.Load(Path.ChangeExtension(path, ".tga"));
			if (autoZoom)
				AutoZoom();
			dirty = true;
			return true;
		}

		public bool LoadAnimation(string path)
		{
			// A failed load leaves no animation rather than the previous one.
			State.anim = AnimFile.Load(path);
			frame = 0;
			dirty = true;
			return State.anim != null;
		}

		public Bitmap GetOldIcon()
		{
			return State.oldIcon;
		}

		// Size of the old icon (0 when the mesh has none).
		public int GetIconWidth()
		{
			return State.oldIcon == null ? 0 : State.oldIcon.Width;
		}

		public int GetIconHeight()
		{
			return State.oldIcon == null ? 0 : State.oldIcon.Height;
		}

		public void SetIcon(int width, int height, int size)
		{
			// Sizes are pixels clamped to at least 1; LoadLayout passes cells times cell size.
			iconWidth = Math.Max(1, width);
			iconHeight = Math.Max(1, height);
			cellSize = size;
			dirty = true;
		}

		public int GetNewIconWidth() { return iconWidth; }
		public int GetNewIconHeight() { return iconHeight; }
		public int GetCellSize() { return cellSize; }

		public float GetZoom() { return zoom; }

		public void SetZoom(float value)
		{
			// AutoZoom and PasteCamera write the field directly and do not go through this clamp.
			zoom = Math.Max(0.05f, Math.Min(10000, value));
			dirty = true;
		}

		public float GetCameraXrot() { return xRot; }

		public void SetCameraXrot(float value)
		{
			xRot = value;
			dirty = true;
		}

		public float GetCameraYrot() { return yRot; }

		public void SetCameraYrot(float value)
		{
			// 1.55 is just under half pi (about 1.571), so the tilt stops short of straight up or
			// down.
			yRot = Math.Max(-1.55f, Math.Min(1.55f, value));
			dirty = true;
		}

		// Pans by pixels: the target moves along the camera's right and up, more when further away.
		public void PanCameraX(float pixels)
		{
			// Each pixel moves the target zoom/500 units along (cos xRot, 0, -sin xRot), negated:
			// with zoom 5, 100 pixels move it 1 unit.
			float s = -pixels * zoom / 500;
			target = new Vec3(target.x + s * (float)Math.Cos(xRot), target.y, target.z - s * (float)Math.Sin(xRot));
			dirty = true;
		}

		public void PanCameraY(float pixels)
		{
			// The direction (-sin yRot sin xRot, cos yRot, -sin yRot cos xRot) tilts with yRot and
			// is straight up at yRot 0.
			float s = pixels * zoom / 500, sp = (float)Math.Sin(yRot);
			target = new Vec3(target.x - s * sp * (float)Math.Sin(xRot), target.y + s * (float)Math.Cos(yRot), target.z - s * sp * (float)Math.Cos(xRot));
			dirty = true;
		}

		// Points the current light from the spot under the cursor (u, v in 0..1) on a half sphere facing the camera.
		public void SelectPixel(float u, float v)
		{
			// u and v map to -1..1 with y pointing up; a spot outside the unit circle is pulled
			// onto its edge, so u = 1, v = 0 gives (0.707, 0.707).
			float sx = 2 * u - 1, sy = 1 - 2 * v, l = sx * sx + sy * sy;
			if (l > 1)
			{
				sx /= (float)Math.Sqrt(l);
				sy /= (float)Math.Sqrt(l);
				l = 1;
			}
			// sz lifts the spot onto the half sphere, and the next line turns it by the camera
			// angles into world space.
			float sz = (float)Math.Sqrt(1 - l), cp = (float)Math.Cos(yRot), sp = (float)Math.Sin(yRot), cy = (float)Math.Cos(xRot), sy2 = (float)Math.Sin(xRot);
			Vec3 from = new Vec3(sx * cy - sy * sp * sy2 + sz * cp * sy2, sy * cp + sz * sp, -sx * sy2 - sy * sp * cy + sz * cp * cy);
			// The light shines from that spot toward the centre, hence the negation.
			State.lightDirections[currentLight] = new Vec3(-from.x, -from.y, -from.z);
			dirty = true;
		}

		public void AddLight()
		{
			// New lights alternate between two default directions by count: the first gets (0.5,
			// -0.7, -0.5) normalized, the second the other one.
			State.lightDirections.Add(Render.Normalize(State.lightDirections.Count % 2 == 0 ? new Vec3(0.5f, -0.7f, -0.5f) : new Vec3(-0.5f, -0.3f, 0.6f)));
			State.lightColors.Add(System.Drawing.Color.White);
			currentLight = State.lightDirections.Count - 1;
			dirty = true;
		}

		// Removes the current light; one always stays.
		public void RemoveLight()
		{
			// Removal is refused at one light, so currentLight always has a light to index.
			if (State.lightDirections.Count <= 1)
				return;
			State.lightDirections.RemoveAt(currentLight);
			State.lightColors.RemoveAt(currentLight);
			currentLight = State.lightDirections.Count - 1;
			dirty = true;
		}

		public System.Drawing.Color GetLightColor() { return State.lightColors[currentLight]; }

		public void SetLightColor(System.Drawing.Color color)
		{
			State.lightColors[currentLight] = color;
			dirty = true;
		}

		public System.Drawing.Color GetChromaKey() { return System.Drawing.Color.FromArgb(chromaKey); }

		public void SetChromaKey(System.Drawing.Color color)
		{
			// Alpha is forced opaque so the view background is solid; MakeIcon compares RGB only.
			chromaKey = color.ToArgb() | unchecked((int)0xFF000000);
			dirty = true;
		}

		// Fits the mesh in the icon.
		public void AutoZoom()
		{
			if (State.mesh == null)
				return;
			target = Render.Center(State.mesh);
			zoom = Render.FitDistance(State.mesh, xRot, yRot, iconWidth, iconHeight);
			dirty = true;
		}

		/// <summary>
		/// Does not mark the view dirty; it only decides whether later LoadMesh calls refit.
		/// </summary>
		public void SetAutoZoom(bool on) { autoZoom = on; }
		public bool GetAutoZoom() { return autoZoom; }

		public void SetShadows(bool on)
		{
			shadows = on;
			dirty = true;
		}

		public bool GetShadows() { return shadows; }

		public void SetBorderWidth(int width)
		{
			borderWidth = width;
			dirty = true;
		}

		public int GetBorderWidth() { return borderWidth; }

		public void SetBackAlpha(int alpha)
		{
			backAlpha = alpha;
			dirty = true;
		}

		public int GetBackAlpha() { return backAlpha; }

		public void CopyCamera()
		{
			copiedTarget = target;
			copiedXRot = xRot;
			copiedYRot = yRot;
			copiedZoom = zoom;
			hasCopiedCamera = true;
		}

		public void PasteCamera()
		{
			if (!hasCopiedCamera)
				return;
			target = copiedTarget;
			xRot = copiedXRot;
			yRot = copiedYRot;
			zoom = copiedZoom;
			dirty = true;
		}

		public void SaveIcon(string path)
		{
			using (Bitmap icon = MakeIcon())
				Tga.Save(icon, path);
		}

		// Layout file: plain text, one "keyword values..." line each (see the README).
		public void SaveLayout(string path)
		{
			using (StreamWriter w = new StreamWriter(path))
			{
				// Invariant culture keeps '.' as the decimal point in any locale, matching how
				// LoadLayout parses.
				w.WriteLine(string.Format(CultureInfo.InvariantCulture, "camera {0} {1} {2} {3} {4} {5}", xRot, yRot, zoom, target.x, target.y, target.z));
				// Sizes are saved in cells: 32 by 64 pixels with cell 32 gives "icon 1 2 32", and
				// any remainder of the division is dropped.
				w.WriteLine("icon " + iconWidth / cellSize + " " + iconHeight / cellSize + " " + cellSize);
				w.WriteLine("border " + borderWidth);
				w.WriteLine("backalpha " + backAlpha);
				w.WriteLine("shadows " + (shadows ? 1 : 0));
				w.WriteLine("autozoom " + (autoZoom ? 1 : 0));
				System.Drawing.Color key = GetChromaKey();
				w.WriteLine("chromakey " + key.R + " " + key.G + " " + key.B);
				for (int i = 0; i < State.lightDirections.Count; i++)
				{
					Vec3 d = State.lightDirections[i];
					System.Drawing.Color c = State.lightColors[i];
					w.WriteLine(string.Format(CultureInfo.InvariantCulture, "light {0} {1} {2} {3} {4} {5}", d.x, d.y, d.z, c.R, c.G, c.B));
				}
			}
		}

		public bool LoadLayout(string path)
		{
			List<Vec3> directions = new List<Vec3>();
			List<System.Drawing.Color> colors = new List<System.Drawing.Color>();
			try
			{
				foreach (string line in File.ReadAllLines(path))
				{
					string[] w = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					// Every word is parsed as a float, with the keyword turned into "0" so it
					// parses; a single non-number word anywhere makes the whole load fail.
					float[] v = Array.ConvertAll(w, s => float.Parse(s == w[0] ? "0" : s, CultureInfo.InvariantCulture));
					// Lines with an unknown keyword or too few words are skipped; tilt and zoom go
					// through their clamping setters, and an icon line of 1 2 32 becomes 32 by 64
					// pixels.
					if (w.Length >= 7 && w[0] == "camera")
					{
						xRot = v[1];
						SetCameraYrot(v[2]);
						SetZoom(v[3]);
						target = new Vec3(v[4], v[5], v[6]);
					}
					else if (w.Length >= 4 && w[0] == "icon")
						SetIcon((int)v[1] * (int)v[3], (int)v[2] * (int)v[3], (int)v[3]);
					else if (w.Length >= 2 && w[0] == "border")
						borderWidth = (int)v[1];
					else if (w.Length >= 2 && w[0] == "backalpha")
						backAlpha = (int)v[1];
					else if (w.Length >= 2 && w[0] == "shadows")
						shadows = v[1] != 0;
					else if (w.Length >= 2 && w[0] == "autozoom")
						autoZoom = v[1] != 0;
					else if (w.Length >= 4 && w[0] == "chromakey")
						SetChromaKey(System.Drawing.Color.FromArgb((int)v[1], (int)v[2], (int)v[3]));
					else if (w.Length >= 7 && w[0] == "light")
					{
						// Colour parts outside 0..255 make FromArgb throw ArgumentException, which
						// the catch below handles.
						directions.Add(Render.Normalize(new Vec3(v[1], v[2], v[3])));
						colors.Add(System.Drawing.Color.FromArgb((int)v[4], (int)v[5], (int)v[6]));
					}
				}
			}
			catch (Exception e) when (e is IOException || e is FormatException || e is ArgumentException || e is OverflowException)
			{
				return false;
			}
			// A file without light lines keeps the current lights, so at least one light remains.
			if (directions.Count > 0)
			{
				State.lightDirections = directions;
				State.lightColors = colors;
				currentLight = directions.Count - 1;
			}
			dirty = true;
			return true;
		}

		// Batch: every mesh under the folder gets its icon, one per UpdateBatch.
		public int StartBatch(string folder)
		{
			List<string> meshes = new List<string>();
			// Searches all subfolders, and the extension test ignores case.
			foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
				if (file.EndsWith(".msh", StringComparison.OrdinalIgnoreCase))
					meshes.Add(file);
			// Sorting makes the batch order repeatable; the new queue replaces any earlier one.
			meshes.Sort(StringComparer.OrdinalIgnoreCase);
			State.batch = new Queue<string>(meshes);
			return meshes.Count;
		}

		public bool IsBatchRunning()
		{
			return State.batch.Count > 0;
		}

		// Writes the next mesh's icon beside it as .tga (a mesh that doesn't load is skipped).
		public void UpdateBatch()
		{
			if (State.batch.Count == 0)
				return;
			string path = State.batch.Dequeue();
			// Each mesh replaces the loaded one and is refitted when auto zoom is on; its icon
			// uses the current camera and settings and overwrites any .tga of that name.
			if (LoadMesh(path))
				SaveIcon(Path.ChangeExtension(path, ".tga"));
		}
	}
}
