// Stand-in for the game host's API (TaleWorlds.CampaignSystem): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem
{
    // A number built from a base, added values and factors, kept within optional limits:
    // ResultNumber = clamp((BaseNumber + sum of Add) * (1 + sum of AddFactor), min, max).
    // With descriptions on, each step is kept as an explanation line.
    public partial struct ExplainedNumber
    {
        private float _addedValues;
        private float _sumOfFactors;
        private bool _hasMin;
        private float _limitMin;
        private bool _hasMax;
        private float _limitMax;
        private List<(string Name, float Value)> _lines;

        public ExplainedNumber(float baseNumber = 0f, bool includeDescriptions = false, TextObject baseText = null)
        {
            BaseNumber = baseNumber;
            IncludeDescriptions = includeDescriptions;
            _addedValues = 0f;
            _sumOfFactors = 0f;
            _hasMin = false;
            _limitMin = 0f;
            _hasMax = false;
            _limitMax = 0f;
            _lines = null;
            if (includeDescriptions)
            {
                _lines = new List<(string, float)>();
                if (baseNumber != 0f)
                {
                    _lines.Add((baseText?.ToString() ?? "Base", baseNumber));
                }
            }
        }

        public float BaseNumber { get; private set; }

        public bool IncludeDescriptions { get; private set; }

        public float ResultNumber
        {
            get
            {
                float result = (BaseNumber + _addedValues) * (1f + _sumOfFactors);
                if (_hasMin && result < _limitMin)
                {
                    result = _limitMin;
                }
                if (_hasMax && result > _limitMax)
                {
                    result = _limitMax;
                }
                return result;
            }
        }

        public void Add(float value, TextObject description = null)
        {
            if (value == 0f)
            {
                return;
            }
            _addedValues += value;
            _lines?.Add((description?.ToString() ?? string.Empty, value));
        }

        public void AddFactor(float value, TextObject description = null)
        {
            if (value == 0f)
            {
                return;
            }
            _sumOfFactors += value;
            _lines?.Add((description?.ToString() ?? string.Empty, value * 100f));
        }

        /// <summary>
        /// In this stub the description is ignored for LimitMin and LimitMax alike, so GetLines
        /// never lists a limit. The game's ExplainedNumber records a limit line when descriptions
        /// are on.
        /// </summary>
        public void LimitMin(float minValue, TextObject description = null)
        {
            _hasMin = true;
            _limitMin = minValue;
        }

        public void LimitMax(float maxValue, TextObject description = null)
        {
            _hasMax = true;
            _limitMax = maxValue;
        }

        public void Clamp(float minValue, float maxValue)
        {
            LimitMin(minValue);
            LimitMax(maxValue);
        }

        public List<(string name, float number)> GetLines()
        {
            return _lines == null ? new List<(string, float)>() : _lines.Select(l => (l.Name, l.Value)).ToList();
        }

        public override string ToString() => ResultNumber.ToString("0.##");
    }
}
