/*
 * Serializable banner state for a player profile: one MetaBannerElementData per banner category
 * type, holding an ID and a colour, plus a list of IDs flagged as newly unlocked. Update methods
 * edit the first element with a given type or append one, while getters fall back to an empty ID
 * or a zero Color. Banners also travel as a flat int array of five ints per category for
 * categories 1 to 5: four ints from the GUID bytes and one packed RGBA colour.
 * GetCurrentBannerDataAsIntArray writes that array and the static decoders read it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TerraScape.Audio;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.PlayerProfile
{
    [Serializable]
    public class MetaBannerData
    {
        /// <summary>
        /// Returns the live list rather than a copy, so callers' changes reach this object.
        /// </summary>
        public List<MetaBannerElementData> BannerElements => metaBannerElementDatas;

        [SerializeField]
        private List<MetaBannerElementData> metaBannerElementDatas = new List<MetaBannerElementData>();
        [SerializeField]
        private List<string> newlyUnlockedBanners = new List<string>();

        public MetaBannerData()
        {
            this.metaBannerElementDatas = new();
            this.newlyUnlockedBanners = new();
        }

        /// <summary>
        /// Copies both lists but shares the element objects with the caller, unlike the copy
        /// constructor below.
        /// </summary>
        public MetaBannerData(List<MetaBannerElementData> metaBannerElementDatas, List<string> newlyUnlockedBanners)
        {
            this.metaBannerElementDatas = new(metaBannerElementDatas);
            this.newlyUnlockedBanners = new List<string>(newlyUnlockedBanners);
        }

        public MetaBannerData(MetaBannerData metaBannerData)
        {
            // Elements are rebuilt from Type, ID and Color, so later edits to the copy's elements
            // leave the source untouched.
            this.metaBannerElementDatas = metaBannerData.metaBannerElementDatas.Select(e => new MetaBannerElementData(e.Type, e.ID, e.Color)).ToList();
            this.newlyUnlockedBanners = new(metaBannerData.newlyUnlockedBanners);
        }

        public List<MetaBannerElementData> GetMetaBannerElementDatas() => this.metaBannerElementDatas;

        /// <summary>
        /// Only the first element with this type is updated, and one is appended when none exists,
        /// so adding through these methods keeps one element per type.
        /// </summary>
        public void UpdateElementData(string id, Color color, PlayerConfig.PlayerBannerCategoryType type)
        {
            bool isExisting = false;

            for (int i = 0; i < this.metaBannerElementDatas.Count; i++)
            {
                if (this.metaBannerElementDatas[i].Type == type)
                {
                    isExisting = true;

                    this.metaBannerElementDatas[i].ID = id;
                    this.metaBannerElementDatas[i].Color = color;
                    break;
                }
            }

            if (!isExisting)
            {
                this.metaBannerElementDatas.Add(new MetaBannerElementData(type, id, color));
            }
        }

        public void UpdateElementData(string id, PlayerConfig.PlayerBannerCategoryType type)
        {
            bool isExisting = false;

            for (int i = 0; i < this.metaBannerElementDatas.Count; i++)
            {
                if (this.metaBannerElementDatas[i].Type == type)
                {
                    isExisting = true;

                    this.metaBannerElementDatas[i].ID = id;

                    break;
                }
            }

            if (!isExisting)
            {
                // A new element defaults to white when only the ID is supplied.
                this.metaBannerElementDatas.Add(new MetaBannerElementData(type, id, Color.white));
            }
        }

        /// <summary>
        /// Unlike UpdateElementData, this does nothing when no element of the type exists.
        /// </summary>
        public void UpdateElementColorData(Color color, PlayerConfig.PlayerBannerCategoryType type)
        {
            for (int i = 0; i < this.metaBannerElementDatas.Count; i++)
            {
                if (this.metaBannerElementDatas[i].Type == type)
                {
                    this.metaBannerElementDatas[i].Color = color;
                    break;
                }
            }
        }

        public string GetCurrentBannderID(PlayerConfig.PlayerBannerCategoryType type)
        {
            for (int i = 0; i < this.metaBannerElementDatas.Count; i++)
            {
                if (this.metaBannerElementDatas[i].Type == type)
                {
                    return this.metaBannerElementDatas[i].ID;
                }
            }

            return string.Empty;
        }

        public Color GetCurrentBannerColor(PlayerConfig.PlayerBannerCategoryType type)
        {
            for (int i = 0; i < this.metaBannerElementDatas.Count; i++)
            {
                if (this.metaBannerElementDatas[i].Type == type)
                {
                    return this.metaBannerElementDatas[i].Color;
                }
            }

            // A missing type yields new Color(), with every channel zero, including alpha.
            return new Color();
        }

        public void SetNewlyUnlockedBannerID(string id)
        {
            // The Contains check keeps each ID in the list at most once.
            if (!this.newlyUnlockedBanners.Contains(id))
            {
                this.newlyUnlockedBanners.Add(id);
            }
        }

        public void RemoveNewlyUnlockedBannerID(string id)
        {
            this.newlyUnlockedBanners.Remove(id);
        }

        public void ClearNewlyUnlockedBanners()
        {
            this.newlyUnlockedBanners.Clear();
        }

        public bool IsNewlyUnlocked(string id)
        {
            if (this.newlyUnlockedBanners.Contains(id)) return true; else return false;
        }

        public override string ToString()
        {
            string data = string.Empty;
            for (int i = 0; i < this.BannerElements.Count; i++)
            {
                data += this.BannerElements[i].ToString() + " \n";
            }
            return data;
        }

        public int[] GetCurrentBannerDataAsIntArray()
        {
            try
            {
                // Categories are cast from 1 to 5. If any category has no element, its ID is
                // empty, Guid.Parse throws, and the catch logs and returns null; any ID that is
                // not a GUID ends the same way.
                const int bannerCount = 5;
                int[] ints = new int[bannerCount * 5];

                for (int i = 0; i < bannerCount; i++)
                {
                    PlayerConfig.PlayerBannerCategoryType type = (PlayerConfig.PlayerBannerCategoryType)(i + 1);
                    string idStr = this.GetCurrentBannderID(type);
                    Color col = this.GetCurrentBannerColor(type);

                    Guid guid = Guid.Parse(idStr);
                    byte[] bytes = guid.ToByteArray();

                    // The GUID's 16 bytes become four ints through BitConverter, and the decoder
                    // splits them back in the same order.
                    ints[i * bannerCount] = BitConverter.ToInt32(bytes, 0);
                    ints[i * bannerCount + 1] = BitConverter.ToInt32(bytes, 4);
                    ints[i * bannerCount + 2] = BitConverter.ToInt32(bytes, 8);
                    ints[i * bannerCount + 3] = BitConverter.ToInt32(bytes, 12);
                    // Each channel is scaled to 0–255 and packed as R, G, B, A from high byte to
                    // low. Opaque white gives 0xFFFFFFFF, which is -1 as an int, and the decoder's
                    // shifts with 0xFF masks still recover 255 per channel.
                    ints[i * bannerCount + 4] = ((((int)(col.r * 255)) << 24) | (((int)(col.g * 255)) << 16) | (((int)(col.b * 255)) << 8) | ((int)(col.a * 255)));
                }

                return ints;
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("Error while trying to convert banner data to int[]\n{0}", ex.StackTrace);
                return null;
            }
        }

        public static List<MetaBannerElementData> GetBannerDataFromLeaderboardDetails(int[] details)
        {
            // Leaderboard details carry three leading ints before the banner block, so at least 28
            // are needed (3 + 25).
            if (details == null || details.Length <= 3) return null;
            if (details.Length < 28) return null;

            int[] subDetails = new int[25];

            // Copies details[3] through details[27] into the 25 slots, and any further ints are
            // ignored.
            for (int i = 0; i < details.Length && i < subDetails.Length; i++)
            {
                subDetails[i] = details[i + 3];
            }

            return GetBannerDataFromIntArray(subDetails);
        }

        public static List<MetaBannerElementData> GetBannerDataFromIntArray(int[] bannerInfo)
        {
            if (bannerInfo == null || bannerInfo.Length == 0) return null;

            List<MetaBannerElementData> banners = new List<MetaBannerElementData>();

            // With the 25 ints produced above, bannerCount is 5, so i * bannerCount walks the same
            // five-int records the writer laid out.
            int bannerCount = bannerInfo.Length / 5;

            for (int i = 0; i < bannerCount; i++)
            {
                // The four ints are split back into bytes in order and reassembled into the
                // 16-byte GUID.
                byte[] networkBytes = new byte[16];
                byte[] part1 = BitConverter.GetBytes(bannerInfo[i * bannerCount + 0]);
                for (int j = 0; j < part1.Length; j++)
                {
                    networkBytes[j] = part1[j];
                }

                byte[] part2 = BitConverter.GetBytes(bannerInfo[i * bannerCount + 1]);
                for (int j = 0; j < part2.Length; j++)
                {
                    networkBytes[j + 4] = part2[j];
                }

                byte[] part3 = BitConverter.GetBytes(bannerInfo[i * bannerCount + 2]);
                for (int j = 0; j < part3.Length; j++)
                {
                    networkBytes[j + 8] = part3[j];
                }

                byte[] part4 = BitConverter.GetBytes(bannerInfo[i * bannerCount + 3]);
                for (int j = 0; j < part4.Length; j++)
                {
                    networkBytes[j + 12] = part4[j];
                }

                Guid guid = new Guid(networkBytes);

                // Unpacks R, G, B, A from high byte to low and divides by 255. A channel written
                // as 0.5 comes back as 127/255, because the encoder truncates 127.5 to 127.
                Color color = new Color(
                    ((bannerInfo[i * bannerCount + 4] >> 24) & 0xFF) / 255f,
                    ((bannerInfo[i * bannerCount + 4] >> 16) & 0xFF) / 255f,
                    ((bannerInfo[i * bannerCount + 4] >> 8) & 0xFF) / 255f,
                    (bannerInfo[i * bannerCount + 4] & 0xFF) / 255f
                );

                // The category type comes from the record index rather than from the data, so
                // record 0 becomes type 1.
                banners.Add(new MetaBannerElementData((PlayerConfig.PlayerBannerCategoryType)(i + 1), guid.ToString(), color));
            }

            return banners;
        }
    }
}
