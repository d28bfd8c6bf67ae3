/*
 * Holds counters shared by every playing SWF effect so that limits apply across instances. These
 * are a per-name count of simultaneous plays, a per-category count with its cap, and a running
 * volume total. belowSoundMaxCount is the gate; every incSoundMaxCount needs a matching
 * decSoundMaxCount when the effect ends, or the counts drift and later effects are refused.
 * getVolume chooses between an effect's normal and low-end volume by comparing curVolume plus the
 * normal volume against maxVolume from the globals table.
 */
using System.Collections.Generic;

namespace EvtaDor.Effects {
    /// <summary>
    /// 播放 swf 時共用的記錄值
    /// </summary>
    public class SWFShared {

        /// <summary>
        /// Keyed by effect name. The values are bytes, so incrementing past 255 wraps to 0.
        /// </summary>
        public Dictionary<string, byte> simultaneousEffectCount;
        /// <summary>
        /// Keyed by English category name: index 0 is the current count and index 1 is the cap.
        /// </summary>
        public Dictionary<string, byte[]> simultaneousEffectGroupCount;
        public int maxVolume;
        public int curVolume;

        public SWFShared () {
            maxVolume = BaseModel<GlobalsModel>.FindByName("SOUND_MAX_VOLUME").NumberValue;
            initSimultaneousEffectCount();
            initCategories();
        }

        /// <summary>
        /// 每個同時播放的effect有一個上限，ex: wavemutiny為1個
        /// 如果效果找不到，代表沒有設定同時播放數量，就不會限制
        /// </summary>
        public void initSimultaneousEffectCount () {
            // 初始化所有可以同時播放的數量限制
            simultaneousEffectCount = new Dictionary<string, byte>();
            // A row with an empty Name inherits the last non-empty name above it, so continuation
            // rows belong to the same effect.
            EffectModel[] allEffectModel = BaseModel<EffectModel>.getAllExcelRows();
            string name = null;
            for (int i = 0; i < allEffectModel.Length; i++) {
                if (allEffectModel[i].Name != string.Empty) {
                    name = allEffectModel[i].Name;
                }
                // The name is updated before the type filter, so a non-SWF row can still set the
                // name for the rows after it; only SWF rows get a counter.
                if (allEffectModel[i].Type != "SWF") {
                    continue;
                }
                if (!simultaneousEffectCount.ContainsKey(name)) {
                    simultaneousEffectCount.Add(name, 0);
                }
            }
        }

        public void initCategories () {
            string[] cats = new string[] {
                "SOUND_CATEGORY_MELEE",
                "SOUND_CATEGORY_RANGE",
                "SOUND_CATEGORY_SPAWN",
            };
            string[] ENcats = new string[] {
                "Melee",
                "Range",
                "Spawn",
            };
            simultaneousEffectGroupCount = new Dictionary<string, byte[]>(cats.Length);
            for (int i = 0; i < cats.Length; i++) {
                // The cap comes from the globals table and is cast to byte.
                byte[] data = new byte[2] {
                    0,
                    (byte)BaseModel<GlobalsModel>.FindByName(cats[i]).NumberValue
                };
                // cats and ENcats are paired by index, so both arrays must keep the same order and
                // length.
                simultaneousEffectGroupCount[ENcats[i]] = data;
            }
        }


        public bool belowSoundMaxCount (EffectModel effectModel) {
            // A SoundMaxCount of 0 means no per-effect limit. Otherwise the name must have been
            // registered, or the indexer throws KeyNotFoundException. With SoundMaxCount 1 and a
            // count of 1, the result is false.
            bool belowEffectMaxC = (effectModel.SoundMaxCount == 0) || simultaneousEffectCount[effectModel.Name] < effectModel.SoundMaxCount;
            // Once the per-effect test passes, the category cap decides: a count of 3 against a
            // cap of 3 refuses the effect.
            if (belowEffectMaxC && !string.IsNullOrEmpty(effectModel.SoundCategory)) {
                byte[] data = simultaneousEffectGroupCount[effectModel.SoundCategory];
                return data[0] < data[1];
            }
            return belowEffectMaxC;
        }
        public void incSoundMaxCount (EffectModel effectModel) {
            // Effects without a limit are not counted, so decSoundMaxCount must see the same
            // SoundMaxCount to stay balanced.
            if (effectModel.SoundMaxCount > 0) {
                simultaneousEffectCount[effectModel.Name]++;
            }
            if (!string.IsNullOrEmpty(effectModel.SoundCategory)) {
                simultaneousEffectGroupCount[effectModel.SoundCategory][0]++;
            }
        }
        public void decSoundMaxCount (EffectModel effectModel) {
            if (effectModel.SoundMaxCount > 0) {
                simultaneousEffectCount[effectModel.Name]--;
            }
            if (!string.IsNullOrEmpty(effectModel.SoundCategory)) {
                simultaneousEffectGroupCount[effectModel.SoundCategory][0]--;
            }
        }

        public int getVolume (EffectModel effectModel) {
            int v = 0;
            // With maxVolume 100, curVolume 80 and Volume 30, the total is 110 and LowEndVolume is
            // used. A total of exactly 100 still uses the normal Volume.
            if (curVolume + effectModel.Volume > maxVolume) {
                v = effectModel.LowEndVolume;
            } else {
                v = effectModel.Volume;
            }
            return v;
        }


        /// <summary>
        /// Callers add the value getVolume returned and must later subtract the same value through
        /// decVolume.
        /// </summary>
        public void incVolume (int v) {
            curVolume += v;
        }

        public void decVolume (int v) {
            curVolume -= v;
        }

    }

}
