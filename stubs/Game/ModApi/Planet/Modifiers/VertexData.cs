// Stand-in for the game's API assembly (ModApi): the vertex data planet modifiers (color bands, noise, craters).
namespace ModApi.Planet.Modifiers.VertexData
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using ModApi.Common;
    using UnityEngine;
    using Random = System.Random;

    /// <summary>
    /// A planet modifier that changes the vertex data of the planet in one pass.
    /// </summary>
    public abstract class VertexDataPlanetModifier : PlanetModifier
    {
        [SerializeField]
        private string _name = string.Empty;

        [SerializeField]
        private int _order;

        /// <summary>
        /// Gets the pass the modifier runs in.
        /// </summary>
        public abstract VertexDataPlanetModifierPassType Pass { get; }
    }

    /// <summary>
    /// A vertex data modifier whose pass is chosen among <see cref="SupportedPassTypes"/>.
    /// </summary>
    public abstract class VertexDataCommonPassPlanetModifier : VertexDataPlanetModifier
    {
        [SerializeField]
        private VertexDataPlanetModifierPassType _pass;

        /// <inheritdoc />
        public override VertexDataPlanetModifierPassType Pass
        {
            get { return this._pass; }
        }

        /// <summary>
        /// Gets the passes the modifier can run in (all of them unless overridden).
        /// </summary>
        public virtual VertexDataPlanetModifierPassType[] SupportedPassTypes
        {
            get { return (VertexDataPlanetModifierPassType[])Enum.GetValues(typeof(VertexDataPlanetModifierPassType)); }
        }
    }

    /// <summary>
    /// Colors the planet in bands of a data value between the minimum and maximum input values.
    /// </summary>
    public class ColorBands : VertexDataCommonPassPlanetModifier
    {
        [SerializeField]
        private int _dataIndex;

        [SerializeField]
        private float _minInputValue;

        [SerializeField]
        private float _maxInputValue = 1f;

        [SerializeField]
        private List<ColorBand> _colorBands = new List<ColorBand>();

        [SerializeField]
        private List<RandomColorBandInput> _randomColorBandsInput = new List<RandomColorBandInput>();

        private readonly Random _random = new Random();

        /// <inheritdoc />
        public override VertexDataPlanetModifierPassType[] SupportedPassTypes
        {
            get { return new[] { VertexDataPlanetModifierPassType.Color }; }
        }

        /// <summary>
        /// Replaces the color bands with random bands generated from each random band input: a random count of
        /// bands in its count range, colored by its color varied in hue, saturation and value, with core and blend
        /// weights in its ranges.
        /// </summary>
        public void GenerateRandomBands()
        {
            this._colorBands = new List<ColorBand>();
            foreach (RandomColorBandInput input in this._randomColorBandsInput)
            {
                int count = (int)Math.Round(this.Range(input.BandCountRange));
                for (int i = 0; i < count; i++)
                {
                    float blend = this.Range(input.BlendWeightRange);
                    this._colorBands.Add(new ColorBand
                    {
                        Color = this.Vary(input.Color, input.HsvVariance),
                        LowerBlendWeight = blend,
                        CoreWeight = this.Range(input.CoreWeightRange),
                        UpperBlendWeight = blend
                    });
                }
            }
        }

        private float Range(MinMaxValue range)
        {
            return range.MinValue + (float)this._random.NextDouble() * (range.MaxValue - range.MinValue);
        }

        private Color Vary(Color color, Vector3 hsvVariance)
        {
            float max = Math.Max(color.r, Math.Max(color.g, color.b));
            float delta = max - Math.Min(color.r, Math.Min(color.g, color.b));
            float hue = delta == 0 ? 0 : max == color.r ? (color.g - color.b) / delta : max == color.g ? 2 + ((color.b - color.r) / delta) : 4 + ((color.r - color.g) / delta);
            hue = ((hue / 6f) + 1f + (this.Offset(hsvVariance.x))) % 1f;
            float saturation = Mathf.Clamp01((max == 0 ? 0 : delta / max) + this.Offset(hsvVariance.y));
            float value = Mathf.Clamp01(max + this.Offset(hsvVariance.z));

            // HSV to RGB: each channel from its offset on the hue circle.
            Func<float, float> channel = n =>
            {
                float k = ((n + (hue * 6f)) % 6f);
                return value - (value * saturation * Math.Max(0f, Math.Min(k, Math.Min(4f - k, 1f))));
            };
            return new Color(channel(5f), channel(3f), channel(1f), color.a);
        }

        private float Offset(float variance)
        {
            return ((float)this._random.NextDouble() * 2f - 1f) * variance;
        }

        /// <summary>
        /// A band of color with its blend weights.
        /// </summary>
        [Serializable]
        public class ColorBand
        {
            public Color Color = Color.white;
            public float LowerBlendWeight = 1f;
            public float CoreWeight = 1f;
            public float UpperBlendWeight = 1f;
        }

        /// <summary>
        /// The settings for generating random color bands of one base color.
        /// </summary>
        [Serializable]
        public class RandomColorBandInput
        {
            public Color Color = Color.white;
            public Vector3 HsvVariance = new Vector3(0.05f, 0.1f, 0.1f);
            public MinMaxValue CoreWeightRange = new MinMaxValue(0.5f, 2f);
            public MinMaxValue BlendWeightRange = new MinMaxValue(0.5f, 1f);
            public MinMaxValue BandCountRange = new MinMaxValue(1f, 3f);
        }
    }

    /// <summary>
    /// Writes noise into a data value of the vertices.
    /// </summary>
    public class VertexDataNoise : VertexDataCommonPassPlanetModifier
    {
        [SerializeField]
        private NoiseType _noiseType;

        [SerializeField]
        private int _seed;

        [SerializeField]
        private float _frequency = 1f;

        [SerializeField]
        private float _amplitude = 1f;

        [SerializeField]
        private int _octaves = 1;

        [SerializeField]
        private float _lacunarity = 2f;

        [SerializeField]
        private float _persistence = 0.5f;

        [SerializeField]
        private float _cellularJitter = 1f;

        [SerializeField]
        private int _dataIndex;

        [SerializeField]
        private DomainWarping _domainWarping = new DomainWarping();

        private readonly Random _random = new Random();

        /// <summary>
        /// The kind of noise.
        /// </summary>
        public enum NoiseType
        {
            Perlin,
            Simplex,
            Cellular
        }

        /// <inheritdoc />
        public override bool SupportsRandomization
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the noise fields that apply to the current settings: the fractal fields only with more than one
        /// octave and the jitter only for cellular noise.
        /// </summary>
        public IEnumerable<FieldInfo> GetCurrentFields()
        {
            return InspectorFields(typeof(VertexDataNoise)).Where(x =>
                x.Name != nameof(this._domainWarping)
                && (this._octaves > 1 || (x.Name != nameof(this._lacunarity) && x.Name != nameof(this._persistence)))
                && (this._noiseType == NoiseType.Cellular || x.Name != nameof(this._cellularJitter)));
        }

        /// <summary>
        /// Randomizes the seed and/or the noise and domain warping settings.
        /// </summary>
        public override void Randomize(PlanetModifierRandomizationFlags flags)
        {
            if ((flags & PlanetModifierRandomizationFlags.RandomSeed) != 0)
            {
                this._seed = this._random.Next();
                this._domainWarping.Seed = this._random.Next();
            }

            if ((flags & PlanetModifierRandomizationFlags.Settings) != 0)
            {
                this._frequency = 0.5f + (float)this._random.NextDouble() * 4f;
                this._amplitude = 0.1f + (float)this._random.NextDouble();
                this._octaves = this._random.Next(1, 9);
                this._domainWarping.Enabled = this._random.Next(2) == 1;
                this._domainWarping.Frequency = 0.5f + (float)this._random.NextDouble() * 2f;
                this._domainWarping.Amplitude = (float)this._random.NextDouble();
            }
        }

        private static IEnumerable<FieldInfo> InspectorFields(Type type)
        {
            return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(x => x.IsPublic || x.IsDefined(typeof(SerializeField), false));
        }

        /// <summary>
        /// Distorts the noise input by a second noise.
        /// </summary>
        [Serializable]
        public class DomainWarping
        {
            public bool Enabled;
            public int Seed;
            public float Frequency = 1f;
            public float Amplitude = 0.5f;

            /// <summary>
            /// Gets the fields to show: only <see cref="Enabled"/> while warping is off.
            /// </summary>
            public IEnumerable<FieldInfo> GetInspectorFields()
            {
                return InspectorFields(typeof(DomainWarping)).Where(x => this.Enabled || x.Name == nameof(this.Enabled));
            }
        }
    }

    /// <summary>
    /// Adds craters to the planet; their placement follows the inherited noise.
    /// </summary>
    public class Craters : VertexDataNoise
    {
        [SerializeField]
        private int _craterCount = 50;

        [SerializeField]
        private MinMaxValue _radiusRange = new MinMaxValue(0.01f, 0.05f);

        [SerializeField]
        private float _depth = 0.2f;

        [SerializeField]
        private float _rimHeight = 0.05f;
    }
}
