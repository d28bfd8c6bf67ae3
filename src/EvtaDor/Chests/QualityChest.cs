/*
 * Holds one quality chest: its progress value toward triggerValue, its state (Active while
 * progressing, Ready when the trigger is reached, Inactive during cooldown), its cooldown time and
 * its row in the ChestSequenceModel table. The setters apply no rules. ChestsController moves the
 * chest between states, resets the value on claim and picks the sequence row. Only dailyChest has
 * a cooldown or a size.
 */
using System;

namespace EvtaDor.Chests
{
    using EvtaDor.Quality;
    using UnityEngine;

    public class QualityChest
    {
        /// <summary>
        /// The same quality allowsColdDownCT tests for.
        /// </summary>
        public const ChestSequenceQuality COLDDOWN_QUALITY = ChestSequenceQuality.dailyChest;

        // cualidad del color del quest
        private ChestSequenceQuality quality;

        // valor al cual apuntar para que se logre trigger
        private int triggerValue;

        // st del sequence = cooldown
        private int coldDownCT;

        // estado del color quest, queda inactiva despues de haber cumplido un quest, y queda activa despu'es del colddown
        private QChestState state;

        // solo queda una referencia mientras este ligado a la session
        private ChestsController chestController;

        // valor del quest, refleja el progreso del quest
        private int value;

        // apuntador a la sequence
        private int chestSeqRow;

        /// <summary>
        /// Values are stored as given; value is not checked against triggerValue, nor chestSeqRow
        /// against the table size.
        /// </summary>
        public QualityChest(ChestSequenceQuality quality, int currentValue, int triggerValue, int chestSeqRow, QChestState state, int coldDownCT)
        {
            this.quality = quality;
            this.value = currentValue;
            this.chestSeqRow = chestSeqRow;
            this.coldDownCT = coldDownCT;
            this.state = state;
            this.triggerValue = triggerValue;
        }

        #region State accesors
        public bool isReady()
        {
            return this.state == QChestState.Ready;
        }

        public bool isActive()
        {
            return this.state == QChestState.Active;
        }

        public bool isInactive()
        {
            return this.state == QChestState.Inactive;
        }
        #endregion

        public ChestSequenceModel getSeqModel()
        {
            // chestSeqRow must fall inside the row array; ChestsController sets it as sequenceRow
            // modulo the row count.
            return BaseModel<ChestSequenceModel>.getAllExcelRows()[this.chestSeqRow];
        }

        public string getChestSize()
        {
            string size;
            ChestSequenceModel qModel = this.getSeqModel();
            // Only dailyChest maps to a size column; any other quality throws.
            switch(this.quality)
            {
                case ChestSequenceQuality.dailyChest: size = qModel.DailyChest; break;
                default:throw new Exception("Quality of the chest is invalid: " + this.quality);
            }

            return size;
        }

        public ChestSequenceQuality getQuality()
        {
            return this.quality;
        }

        public int getValue()
        {
            return this.value;
        }

        public int getTriggerValue()
        {
            return this.triggerValue;
        }

        public bool tryTrigger()
        {
            // Example: value 5 with trigger 5 gives true, and the controller then clamps value to
            // the trigger and sets Ready.
            return (this.value >= this.triggerValue);
        }

        public int getColdDownCT()
        {
            return this.coldDownCT;
        }

        public void setColdDownCT(int cdCT)
        {
            this.coldDownCT = cdCT;
        }

        public void setState(QChestState state)
        {
            this.state = state;
        }

        public QChestState getState()
        {
            return this.state;
        }

        public void setValue(int v)
        {
            this.value = v;
        }

        public void setChestSeqRow(int v)
        {
            this.chestSeqRow = v;
        }

        public bool allowsColdDownCT()
        {
            // Decides whether claim gives the chest a cooldown instead of making it Active at
            // once.
            return this.quality == ChestSequenceQuality.dailyChest;
        }
    }
}
