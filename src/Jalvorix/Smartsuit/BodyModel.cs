/*
 * Holds one person's body profile as nineteen float fields that mirror the Dimension enum.
 * getDimension and setDimension map each enum value to its field, so AutoSize, setHeight, CopyFrom
 * and IsDifferentFrom can walk the fields by index. The body property converts between these
 * dimensions and the Body bone segments. It reads magnitudes, so estimated (negative) values give
 * the same segments as measured ones. setHeight marks every dimension except the height as unset
 * and then lets AutoSize fill them, while Clone and CopyFrom make independent copies that keep
 * each sign.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    /// <summary>
    /// A body profile: the person's measured dimensions in metres, name, colour and uuid. The
    /// suit takes the dimensions as a Body of bone segments, built and read back by the body
    /// property. A negative dimension is an estimate made by AutoSize from the total height; its
    /// magnitude is the value used.
    /// </summary>
    [Serializable]
    public class BodyModel : IValuable
    {
        /// <summary>
        /// One value per measured dimension, in the order the profile file stores them. FACE_HEIGHT
        /// follows the 19 dimensions a profile holds and stands for none of them.
        /// </summary>
        public enum Dimension
        {
            /// <summary>
            /// The ordinal values index the defaults array in AutoSize, so member order must match
            /// that array; reordering members would give each dimension another's default.
            /// </summary>
            BODY_HEIGHT,
            SHOULDER_HEIGHT,
            HIP_HEIGHT,
            HIP_WIDTH,
            SHOULDER_WIDTH,
            ARM_SPAN,
            FOOT_LENGTH,
            ANKLE_HEIGHT,
            HEEL_OFFSET,
            KNEE_HEIGHT,
            MANUS_LENGTH,
            HIP_HEIGHT2,
            HIP_WIDTH2,
            HandLength,
            HAND_WIDTH,
            IndexLength,
            RingLength,
            PinkyLength,
            ThumbLength,
            FACE_HEIGHT
        }

        /// <summary>
        /// The loops run from 0 (or 1) to 18, so FACE_HEIGHT (ordinal 19) is never touched; this
        /// count must not exceed the length of defaults, or AutoSize indexes past it.
        /// </summary>
        const int DimensionCount = 19;

        // Dimensions of the default profile, 1.80 m tall; AutoSize scales them by height.
        static readonly float[] defaults =
        {
            1.80f, 1.47f, 0.95f, 0.20f, 0.40f, 1.80f, 0.27f, 0.08f, 0.05f, 0.50f,
            0.19f, 0.95f, 0.20f, 0.19f, 0.085f, 0.075f, 0.075f, 0.06f, 0.065f
        };

        /// <summary>
        /// Empty until GenerateNewUUID is called or CopyFrom copies one in.
        /// </summary>
        public string uuid = "";
        public string name = "";
        /// <summary>
        /// Three bytes for red, green and blue; alpha is not stored.
        /// </summary>
        public byte[] color = { 255, 255, 255 };
        public string absolutePath;
        public bool HasShoes;

        /// <summary>
        /// Starting from defaults makes a new instance the 1.80 m profile, with positive values
        /// that read as measured rather than estimated.
        /// </summary>
        public float TotalHeight = defaults[0];
        public float ShoulderHeight = defaults[1];
        public float HipHeight = defaults[2];
        public float HipWidth = defaults[3];
        public float ShoulderWidth = defaults[4];
        public float ArmSpan = defaults[5];
        public float FootLength = defaults[6];
        public float AnkleHeight = defaults[7];
        public float HeelOffset = defaults[8];
        public float KneeHeight = defaults[9];
        public float ManusLength = defaults[10];
        public float HipHeight2 = defaults[11];
        public float HipWidth2 = defaults[12];
        public float HandLength = defaults[13];
        public float HandWidth = defaults[14];
        public float IndexLength = defaults[15];
        public float RingLength = defaults[16];
        public float PinkyLength = defaults[17];
        public float ThumbLength = defaults[18];
        /// <summary>
        /// These three are not in the Dimension list, so CopyFrom, IsDifferentFrom and the body
        /// property handle them by name.
        /// </summary>
        public float Male = 1;
        public float Female = 0;
        public float Weight = 1;

        public static BodyModel Default()
        {
            // Each call returns a fresh instance, so callers may change it freely.
            return new BodyModel();
        }

        public Color _Color
        {
            get
            {
                // A null or short array reads as white instead of throwing.
                if (color == null || color.Length < 3)
                {
                    return Color.white;
                }
                // For example, bytes {255, 128, 0} give (1, 0.502, 0); alpha is 1.
                return new Color(color[0] / 255f, color[1] / 255f, color[2] / 255f);
            }
            set
            {
                // The cast truncates, so 0.5 becomes 127, which reads back as 0.498, not 0.5;
                // alpha is dropped.
                color = new[] { (byte)(value.r * 255f), (byte)(value.g * 255f), (byte)(value.b * 255f) };
            }
        }

        /// <summary>
        /// The bone segments the suit and the avatar use. Reading builds them from the dimensions;
        /// assigning takes the dimensions back from the segments (the hands' second measures,
        /// ManusLength, HipHeight2 and HipWidth2, have no segment and stay).
        /// </summary>
        public Body body
        {
            get
            {
                // Magnitudes are used so that estimates written negative by AutoSize give positive
                // segment lengths.
                float total = Mathf.Abs(TotalHeight);
                float shoulder = Mathf.Abs(ShoulderHeight);
                float hip = Mathf.Abs(HipHeight);
                float knee = Mathf.Abs(KneeHeight);
                float ankle = Mathf.Abs(AnkleHeight);
                float shoulderWidth = Mathf.Abs(ShoulderWidth);
                float hand = Mathf.Abs(HandLength);
                float torso = shoulder - hip;
                float headNeck = total - shoulder;
                // This is one arm without the hand. With the defaults, (1.80 - 0.40) / 2 - 0.19 =
                // 0.51, which splits into 0.2805 upper arm and 0.2295 forearm.
                float arm = (Mathf.Abs(ArmSpan) - shoulderWidth) / 2f - hand;

                // With the defaults, the torso of 0.52 splits 0.104/0.208/0.208, head plus neck of
                // 0.33 gives a neck of 0.099 and a head of 0.231, the leg is 0.42, the thigh 0.45,
                // and the foot width 0.27 × 0.38 = 0.1026.
                var b = new Body
                {
                    _foot_height = ankle,
                    _leg = knee - ankle,
                    _thigh = hip - knee,
                    _hip = torso * 0.2f,
                    _low_back = torso * 0.4f,
                    _middle_back = torso * 0.4f,
                    _neck = headNeck * 0.3f,
                    _head = headNeck * 0.7f,
                    _shoulder_blade = shoulderWidth / 2f,
                    _upper_arm = arm * 0.55f,
                    _forearm = arm * 0.45f,
                    _hand = hand,
                    _hip_width = Mathf.Abs(HipWidth),
                    _foot_length = Mathf.Abs(FootLength),
                    _foot_width = Mathf.Abs(FootLength) * 0.38f,
                    _foot_heel_offset = Mathf.Abs(HeelOffset),
                    _hand_width = Mathf.Abs(HandWidth),
                    _thumb = Mathf.Abs(ThumbLength),
                    _index_finger = Mathf.Abs(IndexLength),
                    _ring_finger = Mathf.Abs(RingLength),
                    _pinky_finger = Mathf.Abs(PinkyLength),
                    _male = Male,
                    _female = Female,
                    _weight = Weight
                };
                // A null name becomes an empty profile name on the Body.
                b.ProfileName = name ?? "";
                b.ProfileColor = _Color;
                return b;
            }
            set
            {
                // Every value written here comes from a segment, so an estimated dimension comes
                // back positive and from then on reads as measured.
                AnkleHeight = value._foot_height;
                KneeHeight = value._foot_height + value._leg;
                // HipHeight and TotalHeight are taken from the Body's own properties rather than
                // summed here.
                HipHeight = value.HipHeight;
                // This inverts the getter's 0.2/0.4/0.4 split of the torso: 0.95 + 0.104 + 0.208 +
                // 0.208 = 1.47.
                ShoulderHeight = value.HipHeight + value._hip + value._low_back + value._middle_back;
                TotalHeight = value.TotalHeight;
                ShoulderWidth = value._shoulder_blade * 2f;
                // This inverts the getter's arm formula: 0.40 + 2 × (0.2805 + 0.2295 + 0.19) =
                // 1.80.
                ArmSpan = ShoulderWidth + 2f * (value._upper_arm + value._forearm + value._hand);
                HandLength = value._hand;
                HipWidth = value._hip_width;
                FootLength = value._foot_length;
                HeelOffset = value._foot_heel_offset;
                HandWidth = value._hand_width;
                ThumbLength = value._thumb;
                IndexLength = value._index_finger;
                RingLength = value._ring_finger;
                PinkyLength = value._pinky_finger;
                Male = value._male;
                Female = value._female;
                Weight = value._weight;
                name = value.ProfileName;
                _Color = value.ProfileColor;
            }
        }

        public float getDimension(Dimension dimension)
        {
            switch (dimension)
            {
                case Dimension.BODY_HEIGHT: return TotalHeight;
                case Dimension.SHOULDER_HEIGHT: return ShoulderHeight;
                case Dimension.HIP_HEIGHT: return HipHeight;
                case Dimension.HIP_WIDTH: return HipWidth;
                case Dimension.SHOULDER_WIDTH: return ShoulderWidth;
                case Dimension.ARM_SPAN: return ArmSpan;
                case Dimension.FOOT_LENGTH: return FootLength;
                case Dimension.ANKLE_HEIGHT: return AnkleHeight;
                case Dimension.HEEL_OFFSET: return HeelOffset;
                case Dimension.KNEE_HEIGHT: return KneeHeight;
                case Dimension.MANUS_LENGTH: return ManusLength;
                case Dimension.HIP_HEIGHT2: return HipHeight2;
                case Dimension.HIP_WIDTH2: return HipWidth2;
                case Dimension.HandLength: return HandLength;
                case Dimension.HAND_WIDTH: return HandWidth;
                case Dimension.IndexLength: return IndexLength;
                case Dimension.RingLength: return RingLength;
                case Dimension.PinkyLength: return PinkyLength;
                case Dimension.ThumbLength: return ThumbLength;
                // FACE_HEIGHT and any value outside the enum read as 0.
                default: return 0;
            }
        }

        /// <summary>
        /// A value with no matching case, such as FACE_HEIGHT, is ignored.
        /// </summary>
        public void setDimension(Dimension dimension, float value)
        {
            switch (dimension)
            {
                case Dimension.BODY_HEIGHT: TotalHeight = value; break;
                case Dimension.SHOULDER_HEIGHT: ShoulderHeight = value; break;
                case Dimension.HIP_HEIGHT: HipHeight = value; break;
                case Dimension.HIP_WIDTH: HipWidth = value; break;
                case Dimension.SHOULDER_WIDTH: ShoulderWidth = value; break;
                case Dimension.ARM_SPAN: ArmSpan = value; break;
                case Dimension.FOOT_LENGTH: FootLength = value; break;
                case Dimension.ANKLE_HEIGHT: AnkleHeight = value; break;
                case Dimension.HEEL_OFFSET: HeelOffset = value; break;
                case Dimension.KNEE_HEIGHT: KneeHeight = value; break;
                case Dimension.MANUS_LENGTH: ManusLength = value; break;
                case Dimension.HIP_HEIGHT2: HipHeight2 = value; break;
                case Dimension.HIP_WIDTH2: HipWidth2 = value; break;
                case Dimension.HandLength: HandLength = value; break;
                case Dimension.HAND_WIDTH: HandWidth = value; break;
                case Dimension.IndexLength: IndexLength = value; break;
                case Dimension.RingLength: RingLength = value; break;
                case Dimension.PinkyLength: PinkyLength = value; break;
                case Dimension.ThumbLength: ThumbLength = value; break;
            }
        }

        /// <summary>
        /// Sets the total height and estimates every other dimension from it.
        /// </summary>
        public void setHeight(float height)
        {
            TotalHeight = height;
            // Starting at 1 keeps the new height. Every other dimension is set to -1 so that the
            // <= 0 test in AutoSize re-estimates all of them, even ones measured before.
            for (int i = 1; i < DimensionCount; i++)
            {
                setDimension((Dimension)i, -1);
            }
            AutoSize();
        }

        /// <summary>
        /// Estimates each unset dimension (zero or negative) from the total height in the default
        /// proportions, and keeps it negative so it still reads as an estimate.
        /// </summary>
        public void AutoSize()
        {
            // A zero or negative height is replaced by 1.80, dropping its magnitude, so that scale
            // is never zero or negative.
            if (TotalHeight <= 0)
            {
                TotalHeight = defaults[0];
            }
            float scale = TotalHeight / defaults[0];
            for (int i = 1; i < DimensionCount; i++)
            {
                // Positive values count as measured and are kept; zero or negative ones are
                // re-estimated.
                if (getDimension((Dimension)i) <= 0)
                {
                    // For a height of 1.62, scale is 0.9, so HipHeight becomes -0.95 × 0.9 =
                    // -0.855.
                    setDimension((Dimension)i, -defaults[i] * scale);
                }
            }
        }

        public void GenerateNewUUID()
        {
            // Each call gives a new random id. A clone keeps the source's uuid until this is
            // called on it.
            uuid = Guid.NewGuid().ToString();
        }

        public BodyModel Clone()
        {
            var clone = new BodyModel();
            clone.CopyFrom(this);
            return clone;
        }

        public void CopyFrom(BodyModel other)
        {
            uuid = other.uuid;
            name = other.name;
            // The colour array is copied so that editing the copy's colour leaves the source
            // unchanged; null stays null.
            color = other.color == null ? null : (byte[])other.color.Clone();
            HasShoes = other.HasShoes;
            // The loop includes TotalHeight at index 0 and keeps signs, so estimates stay
            // estimates. absolutePath is left as it was.
            for (int i = 0; i < DimensionCount; i++)
            {
                setDimension((Dimension)i, other.getDimension((Dimension)i));
            }
            Male = other.Male;
            Female = other.Female;
            Weight = other.Weight;
        }

        public bool IsDifferentFrom(BodyModel other)
        {
            if (other == null)
            {
                // A null other counts as not different.
                return false;
            }
            // Colour is compared through _Color, so equal byte values match and a null array
            // equals white. The uuid is not compared.
            if (name != other.name || HasShoes != other.HasShoes || _Color != other._Color ||
                Male != other.Male || Female != other.Female || Weight != other.Weight)
            {
                return true;
            }
            for (int i = 0; i < DimensionCount; i++)
            {
                // The comparison is exact and sign-sensitive, so an estimated -1.323 differs from
                // a measured 1.323.
                if (getDimension((Dimension)i) != other.getDimension((Dimension)i))
                {
                    return true;
                }
            }
            return false;
        }

        public string AsValue()
        {
            return name;
        }
    }
}
