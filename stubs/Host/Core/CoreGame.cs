// Stand-in for the game host's API (TaleWorlds.Core game, models, texts, inquiries; TaleWorlds.ObjectSystem): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core.ImageIdentifiers;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.ObjectSystem
{
    // Every game object with a string id.
    public partial class MBObjectBase
    {
        public MBObjectBase()
        {
        }

        public MBObjectBase(string stringId)
        {
            StringId = stringId;
        }

        public string StringId { get; set; }

        public override string ToString() => StringId ?? base.ToString();
    }

    // The objects of the running game by type and id.
    public partial class MBObjectManager
    {
        private readonly Dictionary<Type, Dictionary<string, MBObjectBase>> _objects = new Dictionary<Type, Dictionary<string, MBObjectBase>>();

        public static MBObjectManager Instance { get; set; } = new MBObjectManager();

        public T RegisterObject<T>(T obj) where T : MBObjectBase
        {
            if (!_objects.TryGetValue(typeof(T), out var byId))
            {
                byId = new Dictionary<string, MBObjectBase>();
                _objects[typeof(T)] = byId;
            }

            byId[obj.StringId] = obj;
            return obj;
        }

        public T GetObject<T>(string objectName) where T : MBObjectBase
        {
            if (objectName == null)
            {
                return null;
            }

            foreach (var pair in _objects)
            {
                if (typeof(T).IsAssignableFrom(pair.Key) && pair.Value.TryGetValue(objectName, out var obj) && obj is T typed)
                {
                    return typed;
                }
            }
            return null;
        }
    }
}

namespace TaleWorlds.Core
{
    // The base of every model the host consults (campaign and battle rules).
    public abstract partial class GameModel
    {
    }

    public partial interface IGameStarter
    {
        IEnumerable<GameModel> Models { get; }

        void AddModel(GameModel model);
    }

    // The kind of game that runs (the campaign is one).
    public abstract partial class GameType
    {
    }

    public partial class Game
    {
        public Game(GameType gameType)
        {
            GameType = gameType;
            ObjectManager = MBObjectManager.Instance;
            Current = this;
        }

        public static Game Current { get; set; }

        public GameType GameType { get; set; }

        public MBObjectManager ObjectManager { get; set; }

        public BasicCharacterObject PlayerTroop { get; set; }

        // Stand-in only: the starter the launcher handed to the modules at game start.
        public IGameStarter Starter { get; set; }
    }

    // The host's shared texts by id; the stand-in holds none, so an id comes back as its own text.
    public static partial class GameTexts
    {
        public static TextObject FindText(string id, string variation = null) => new TextObject(id);
    }

    public partial class InquiryElement
    {
        public InquiryElement(object identifier, string title, ImageIdentifier imageIdentifier)
            : this(identifier, title, imageIdentifier, true, null)
        {
        }

        public InquiryElement(object identifier, string title, ImageIdentifier imageIdentifier, bool isEnabled, string hint)
        {
            Identifier = identifier;
            Title = title;
            ImageIdentifier = imageIdentifier;
            IsEnabled = isEnabled;
            Hint = hint;
        }

        public object Identifier { get; set; }
        public string Title { get; set; }
        public ImageIdentifier ImageIdentifier { get; set; }
        public bool IsEnabled { get; set; }
        public string Hint { get; set; }
    }

    public partial class MultiSelectionInquiryData
    {
        public MultiSelectionInquiryData(string titleText, string descriptionText, List<InquiryElement> inquiryElements,
            bool isExitShown, int minSelectableOptionCount, int maxSelectableOptionCount, string affirmativeText,
            string negativeText, Action<List<InquiryElement>> affirmativeAction, Action<List<InquiryElement>> negativeAction,
            string soundEventPath = "", bool isSeachAvailable = false)
        {
            TitleText = titleText;
            DescriptionText = descriptionText;
            InquiryElements = inquiryElements ?? new List<InquiryElement>();
            IsExitShown = isExitShown;
            MinSelectableOptionCount = minSelectableOptionCount;
            MaxSelectableOptionCount = maxSelectableOptionCount;
            AffirmativeText = affirmativeText;
            NegativeText = negativeText;
            AffirmativeAction = affirmativeAction;
            NegativeAction = negativeAction;
            SoundEventPath = soundEventPath;
            IsSeachAvailable = isSeachAvailable;
        }

        public string TitleText { get; set; }
        public string DescriptionText { get; set; }
        public List<InquiryElement> InquiryElements { get; set; }
        public bool IsExitShown { get; set; }
        public int MinSelectableOptionCount { get; set; }
        public int MaxSelectableOptionCount { get; set; }
        public string AffirmativeText { get; set; }
        public string NegativeText { get; set; }
        public Action<List<InquiryElement>> AffirmativeAction { get; set; }
        public Action<List<InquiryElement>> NegativeAction { get; set; }
        public string SoundEventPath { get; set; }
        public bool IsSeachAvailable { get; set; }
    }

    public static partial class MBInformationManager
    {
        // Stand-in only: what the host would show, kept for a test or a launcher to read and answer.
        public static List<MultiSelectionInquiryData> MultiSelectionInquiries { get; } = new List<MultiSelectionInquiryData>();
        public static List<TextObject> QuickInformations { get; } = new List<TextObject>();

        /// <summary>
        /// Nothing is shown on screen, and the pause and priority flags are ignored. Unlike the
        /// host, which opens a selection window, this stub only queues the data for
        /// AnswerMultiSelectionInquiry and prints the title and numbered elements to the console.
        /// </summary>
        public static void ShowMultiSelectionInquiry(MultiSelectionInquiryData data, bool pauseGameActiveState = false, bool prioritize = false)
        {
            MultiSelectionInquiries.Add(data);
            Console.WriteLine($"[selection] {data?.TitleText}: {data?.DescriptionText}");
            if (data != null)
            {
                for (int i = 0; i < data.InquiryElements.Count; i++)
                {
                    InquiryElement element = data.InquiryElements[i];
                    Console.WriteLine($"  [{i}] {element.Title}{(element.IsEnabled ? string.Empty : " (disabled)")}");
                }
            }
        }

        /// <summary>
        /// The message is only stored and printed to the console, and the extra time, announcer and
        /// sound are ignored. The host shows it as an on-screen notice instead.
        /// </summary>
        public static void AddQuickInformation(TextObject message, int extraTimeInMs = 0, BasicCharacterObject announcerCharacter = null, string soundEventPath = "")
        {
            QuickInformations.Add(message);
            Console.WriteLine(message?.ToString());
        }

        // Stand-in only: answer the oldest open selection with the elements at these indexes
        // (null means the negative option). As the host's inquiry, it refuses a disabled element
        // or a count outside the inquiry's minimum and maximum, and stays open.
        public static bool AnswerMultiSelectionInquiry(params int[] selectedIndexes)
        {
            if (MultiSelectionInquiries.Count == 0)
            {
                return false;
            }

            MultiSelectionInquiryData data = MultiSelectionInquiries[0];
            if (selectedIndexes != null && (selectedIndexes.Length < data.MinSelectableOptionCount
                || selectedIndexes.Length > data.MaxSelectableOptionCount || selectedIndexes.Any(i => !data.InquiryElements[i].IsEnabled)))
            {
                return false;
            }

            MultiSelectionInquiries.RemoveAt(0);
            if (selectedIndexes == null)
            {
                data.NegativeAction?.Invoke(new List<InquiryElement>());
            }
            else
            {
                data.AffirmativeAction?.Invoke(selectedIndexes.Select(i => data.InquiryElements[i]).ToList());
            }
            return true;
        }
    }

    public static partial class MBRandom
    {
        // Stand-in only: a test may replace the generator with a seeded one.
        public static Random Random { get; set; } = new Random();

        public static float RandomFloat => (float)Random.NextDouble();

        public static float RandomFloatRanged(float minValue, float maxValue) => minValue + (maxValue - minValue) * RandomFloat;

        public static float RandomFloatRanged(float maxValue) => maxValue * RandomFloat;

        public static int RandomInt(int maxValue) => Random.Next(maxValue);

        public static int RandomInt(int minValue, int maxValue) => Random.Next(minValue, maxValue);

        public static int RoundRandomized(float f)
        {
            int floor = (int)Math.Floor(f);
            return RandomFloat < f - floor ? floor + 1 : floor;
        }
    }

    public static partial class Extensions
    {
        public static T GetRandomElement<T>(this IReadOnlyList<T> source) =>
            source == null || source.Count == 0 ? default : source[MBRandom.RandomInt(source.Count)];

        public static float NextFloat(this Random random) => (float)random.NextDouble();

        public static bool IsEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();

        public static T GetRandomElementWithPredicate<T>(this IReadOnlyList<T> source, Func<T, bool> predicate)
        {
            List<T> matching = source.Where(predicate).ToList();
            return matching.Count == 0 ? default : matching[MBRandom.RandomInt(matching.Count)];
        }
    }
}

namespace TaleWorlds.Core.ImageIdentifiers
{
    // What a picture in the interface shows.
    public partial class ImageIdentifier
    {
    }

    public partial class CharacterImageIdentifier : ImageIdentifier
    {
        public CharacterImageIdentifier(CharacterCode characterCode)
        {
            CharacterCode = characterCode;
        }

        public CharacterCode CharacterCode { get; }
    }
}
