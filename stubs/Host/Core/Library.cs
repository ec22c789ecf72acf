// Stand-in for the game host's API (TaleWorlds.Library): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace TaleWorlds.Library
{
    public partial struct Vec2
    {
        public float x;
        public float y;

        public Vec2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float X => x;
        public float Y => y;

        public float Length => (float)Math.Sqrt(x * x + y * y);

        public float Normalize()
        {
            float length = Length;
            if (length > 1e-5f)
            {
                x /= length;
                y /= length;
            }
            return length;
        }

        public Vec2 Normalized()
        {
            Vec2 copy = this;
            copy.Normalize();
            return copy;
        }

        public static Vec2 operator +(Vec2 a, Vec2 b) => new Vec2(a.x + b.x, a.y + b.y);
        public static Vec2 operator -(Vec2 a, Vec2 b) => new Vec2(a.x - b.x, a.y - b.y);
        public static Vec2 operator -(Vec2 a) => new Vec2(-a.x, -a.y);
        public static Vec2 operator *(Vec2 a, float f) => new Vec2(a.x * f, a.y * f);
        public static Vec2 operator *(float f, Vec2 a) => new Vec2(a.x * f, a.y * f);

        public override string ToString() => $"({x}, {y})";
    }

    public partial struct Vec3
    {
        public float x;
        public float y;
        public float z;

        public Vec3(float x = 0f, float y = 0f, float z = 0f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float X { get => x; set => x = value; }
        public float Y { get => y; set => y = value; }
        public float Z { get => z; set => z = value; }

        public static Vec3 Zero => new Vec3(0f, 0f, 0f);
        public static Vec3 Up => new Vec3(0f, 0f, 1f);

        public float Length => (float)Math.Sqrt(x * x + y * y + z * z);

        public Vec2 AsVec2 => new Vec2(x, y);

        public float Normalize()
        {
            float length = Length;
            if (length > 1e-5f)
            {
                x /= length;
                y /= length;
                z /= length;
            }
            return length;
        }

        public Vec3 NormalizedCopy()
        {
            Vec3 copy = this;
            copy.Normalize();
            return copy;
        }

        public void RotateAboutY(float angle)
        {
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);
            float newX = x * cos + z * sin;
            float newZ = -x * sin + z * cos;
            x = newX;
            z = newZ;
        }

        public void RotateAboutZ(float angle)
        {
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);
            float newX = x * cos - y * sin;
            float newY = x * sin + y * cos;
            x = newX;
            y = newY;
        }

        internal void RotateAboutAnArbitraryVector(Vec3 axis, float angle)
        {
            Vec3 k = axis.NormalizedCopy();
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);
            Vec3 v = this;
            this = v * cos + CrossProduct(k, v) * sin + k * (DotProduct(k, v) * (1f - cos));
        }

        public static float DotProduct(Vec3 a, Vec3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vec3 CrossProduct(Vec3 a, Vec3 b) =>
            new Vec3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static Vec3 operator +(Vec3 a, Vec3 b) => new Vec3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vec3 operator -(Vec3 a, Vec3 b) => new Vec3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vec3 operator -(Vec3 a) => new Vec3(-a.x, -a.y, -a.z);
        public static Vec3 operator *(Vec3 a, float f) => new Vec3(a.x * f, a.y * f, a.z * f);
        public static Vec3 operator *(float f, Vec3 a) => new Vec3(a.x * f, a.y * f, a.z * f);
        public static Vec3 operator /(Vec3 a, float f) => new Vec3(a.x / f, a.y / f, a.z / f);

        public override string ToString() => $"({x}, {y}, {z})";
    }

    public partial struct Mat3
    {
        public Vec3 s;
        public Vec3 f;
        public Vec3 u;

        public Mat3(Vec3 s, Vec3 f, Vec3 u)
        {
            this.s = s;
            this.f = f;
            this.u = u;
        }

        public static Mat3 Identity => new Mat3(new Vec3(1f, 0f, 0f), new Vec3(0f, 1f, 0f), new Vec3(0f, 0f, 1f));

        public void Orthonormalize()
        {
            f.Normalize();
            s = Vec3.CrossProduct(f, u);
            if (s.Length < 1e-5f)
            {
                Vec3 helper = Math.Abs(f.z) < 0.9f ? new Vec3(0f, 0f, 1f) : new Vec3(0f, 1f, 0f);
                s = Vec3.CrossProduct(f, helper);
            }
            s.Normalize();
            u = Vec3.CrossProduct(s, f);
            u.Normalize();
        }

        public void RotateAboutUp(float angle)
        {
            s.RotateAboutAnArbitraryVector(u, angle);
            f.RotateAboutAnArbitraryVector(u, angle);
        }
    }

    public partial struct MatrixFrame
    {
        public Mat3 rotation;
        public Vec3 origin;

        public MatrixFrame(Mat3 rot, Vec3 o)
        {
            rotation = rot;
            origin = o;
        }
    }

    public static partial class MathF
    {
        public const float PI = 3.14159265358979f;
        public const float TwoPI = 6.28318530717958f;

        public static float Sqrt(float x) => (float)Math.Sqrt(x);
        public static float Sin(float x) => (float)Math.Sin(x);
        public static float Cos(float x) => (float)Math.Cos(x);
        public static float Abs(float x) => Math.Abs(x);
        public static int Abs(int x) => Math.Abs(x);
        public static int Round(float x) => (int)Math.Round(x);
        public static int Round(double x) => (int)Math.Round(x);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Clamp(float value, float minValue, float maxValue) => Math.Min(Math.Max(value, minValue), maxValue);
        public static int Floor(float x) => (int)Math.Floor(x);
        public static int Ceiling(float x) => (int)Math.Ceiling(x);
    }

    public static partial class MBMath
    {
        public static int ClampInt(int value, int minValue, int maxValue) => Math.Min(Math.Max(value, minValue), maxValue);
    }

    public partial struct Color
    {
        public float Red;
        public float Green;
        public float Blue;
        public float Alpha;

        public Color(float red, float green, float blue, float alpha = 1f)
        {
            Red = red;
            Green = green;
            Blue = blue;
            Alpha = alpha;
        }

        public override string ToString() => $"Color({Red}, {Green}, {Blue}, {Alpha})";
    }

    public static partial class Colors
    {
        public static Color Red => new Color(1f, 0f, 0f, 1f);
        public static Color Green => new Color(0f, 1f, 0f, 1f);
        public static Color Yellow => new Color(1f, 1f, 0f, 1f);
        public static Color Gray => new Color(0.5f, 0.5f, 0.5f, 1f);
    }

    // The host's own folder.
    public static partial class BasePath
    {
        public static string Name { get; set; } = AppContext.BaseDirectory;
    }

    public static partial class Debug
    {
        // Stand-in only: failed asserts are kept so a test can see them.
        public static List<string> FailedAsserts { get; } = new List<string>();

        public static void FailedAssert(string message, string callerFile = "", string callerMethodName = "", int callerLine = 0)
        {
            FailedAsserts.Add(message);
            Console.Error.WriteLine($"[assert] {message} ({callerMethodName} {callerFile}:{callerLine})");
        }
    }

    public partial class MBReadOnlyList<T> : List<T>
    {
        /// <summary>
        /// Because this class inherits List&lt;T&gt;, callers can Add, Remove and set items through
        /// it in this stub, unlike the host's read-only list, which offers no way to change its
        /// contents.
        /// </summary>
        public MBReadOnlyList()
        {
        }

        public MBReadOnlyList(IEnumerable<T> collection) : base(collection)
        {
        }
    }

    public partial class MBList<T> : MBReadOnlyList<T>
    {
        public MBList()
        {
        }

        public MBList(IEnumerable<T> collection) : base(collection)
        {
        }
    }

    public partial class MBBindingList<T> : Collection<T>
    {
        /// <summary>
        /// Collection&lt;T&gt; raises no change notifications, so adding or removing items here
        /// tells no bound view anything, unlike the host's binding list, which announces each
        /// change.
        /// </summary>
        public void ApplyActionOnAllItems(Action<T> action)
        {
            foreach (T item in this)
            {
                action(item);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public partial class DataSourcePropertyAttribute : Attribute
    {
    }

    public partial class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void RefreshValues()
        {
        }

        public virtual void OnFinalize()
        {
        }

        /// <summary>
        /// The value argument is dropped and only the name-only PropertyChanged event fires,
        /// whereas the host's view model also raises a change event that carries the new value.
        /// </summary>
        public void OnPropertyChangedWithValue<T>(T value, [CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public partial class InformationMessage
    {
        public InformationMessage(string information)
        {
            Information = information;
            Color = new Color(1f, 1f, 1f, 1f);
        }

        public InformationMessage(string information, Color color)
        {
            Information = information;
            Color = color;
        }

        public string Information { get; set; }
        public Color Color { get; set; }
    }

    public partial class InquiryData
    {
        public InquiryData(string titleText, string text, bool isAffirmativeOptionShown, bool isNegativeOptionShown,
            string affirmativeText, string negativeText, Action affirmativeAction, Action negativeAction)
        {
            TitleText = titleText;
            Text = text;
            IsAffirmativeOptionShown = isAffirmativeOptionShown;
            IsNegativeOptionShown = isNegativeOptionShown;
            AffirmativeText = affirmativeText;
            NegativeText = negativeText;
            AffirmativeAction = affirmativeAction;
            NegativeAction = negativeAction;
        }

        public string TitleText { get; set; }
        public string Text { get; set; }
        public bool IsAffirmativeOptionShown { get; set; }
        public bool IsNegativeOptionShown { get; set; }
        public string AffirmativeText { get; set; }
        public string NegativeText { get; set; }
        public Action AffirmativeAction { get; set; }
        public Action NegativeAction { get; set; }
    }

    public partial class TextInquiryData
    {
        public TextInquiryData(string titleText, string text, bool isAffirmativeOptionShown, bool isNegativeOptionShown,
            string affirmativeText, string negativeText, Action<string> affirmativeAction, Action negativeAction,
            bool shouldInputBeObfuscated = false)
        {
            TitleText = titleText;
            Text = text;
            IsAffirmativeOptionShown = isAffirmativeOptionShown;
            IsNegativeOptionShown = isNegativeOptionShown;
            AffirmativeText = affirmativeText;
            NegativeText = negativeText;
            AffirmativeAction = affirmativeAction;
            NegativeAction = negativeAction;
            IsInputObfuscated = shouldInputBeObfuscated;
        }

        public string TitleText { get; set; }
        public string Text { get; set; }
        public bool IsAffirmativeOptionShown { get; set; }
        public bool IsNegativeOptionShown { get; set; }
        public string AffirmativeText { get; set; }
        public string NegativeText { get; set; }
        public Action<string> AffirmativeAction { get; set; }
        public Action NegativeAction { get; set; }
        public bool IsInputObfuscated { get; set; }
    }

    public static partial class InformationManager
    {
        // Stand-in only: what the host would show, kept for a test or a launcher to read and answer.
        public static List<InformationMessage> Messages { get; } = new List<InformationMessage>();
        public static List<InquiryData> Inquiries { get; } = new List<InquiryData>();
        public static List<TextInquiryData> TextInquiries { get; } = new List<TextInquiryData>();

        public static void DisplayMessage(InformationMessage message)
        {
            if (message == null)
            {
                return;
            }

            Messages.Add(message);
            if (Console.IsOutputRedirected)
            {
                Console.WriteLine(message.Information);
                return;
            }

            // The message in its colour, as the host shows it.
            Color c = message.Color;
            Console.WriteLine($"\u001b[38;2;{(int)(c.Red * 255)};{(int)(c.Green * 255)};{(int)(c.Blue * 255)}m{message.Information}\u001b[0m");
        }

        /// <summary>
        /// pauseGameActiveState and prioritize are ignored in this stub: the inquiry, even a null
        /// one, is only queued at the end of Inquiries and echoed to the console, and nothing
        /// pauses or jumps the queue as the host arranges.
        /// </summary>
        public static void ShowInquiry(InquiryData data, bool pauseGameActiveState = false, bool prioritize = false)
        {
            Inquiries.Add(data);
            Console.WriteLine($"[inquiry] {data?.TitleText}: {data?.Text}");
        }

        /// <summary>
        /// As with ShowInquiry, both flags are ignored and the data is only queued and echoed.
        /// </summary>
        public static void ShowTextInquiry(TextInquiryData textData, bool pauseGameActiveState = false, bool prioritize = false)
        {
            TextInquiries.Add(textData);
            Console.WriteLine($"[text inquiry] {textData?.TitleText}: {textData?.Text}");
        }

        // Stand-in only: answer the oldest open inquiry as a player would.
        public static bool AnswerInquiry(bool affirmative)
        {
            if (Inquiries.Count == 0)
            {
                return false;
            }

            InquiryData data = Inquiries[0];
            Inquiries.RemoveAt(0);
            (affirmative ? data.AffirmativeAction : data.NegativeAction)?.Invoke();
            return true;
        }

        // Stand-in only: answer the oldest open text inquiry with the given text (null means the negative option).
        public static bool AnswerTextInquiry(string text)
        {
            if (TextInquiries.Count == 0)
            {
                return false;
            }

            TextInquiryData data = TextInquiries[0];
            TextInquiries.RemoveAt(0);
            if (text != null)
            {
                data.AffirmativeAction?.Invoke(text);
            }
            else
            {
                data.NegativeAction?.Invoke();
            }
            return true;
        }
    }

    public partial class ApplicationVersion
    {
        public ApplicationVersion(string prefix, int major, int minor, int revision, int changeSet)
        {
            Prefix = prefix;
            Major = major;
            Minor = minor;
            Revision = revision;
            ChangeSet = changeSet;
        }

        public string Prefix { get; set; }
        public int Major { get; set; }
        public int Minor { get; set; }
        public int Revision { get; set; }
        public int ChangeSet { get; set; }

        // Reads the version from a parameters file: the given one, or <base>/Parameters/Version.xml.
        public static ApplicationVersion FromParametersFile(string customParameterFilePath = null)
        {
            string path = customParameterFilePath ?? Path.Combine(AppContext.BaseDirectory, "Parameters", "Version.xml");
            string text = File.ReadAllText(path);
            return FromString(text);
        }

        public static ApplicationVersion FromString(string text)
        {
            Match match = Regex.Match(text ?? string.Empty, @"([a-zA-Z]?)(\d+)\.(\d+)(?:\.(\d+))?(?:\.(\d+))?");
            if (!match.Success)
            {
                throw new FormatException("No version in: " + text);
            }

            int Part(int i) => match.Groups[i].Success ? int.Parse(match.Groups[i].Value) : 0;
            return new ApplicationVersion(match.Groups[1].Value, Part(2), Part(3), Part(4), Part(5));
        }

        public override string ToString() => $"{Prefix}{Major}.{Minor}.{Revision}.{ChangeSet}";
    }
}
