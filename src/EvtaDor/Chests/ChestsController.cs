namespace EvtaDor.Chests
{
    using EvtaDor.Messages;
    using SimpleJSON;
    using C5;
    using Prot2D.Game;
    using UnityEngine;

    public class ChestsController : Entity
    {
        // chest claim trigger value
        public const int TRIGGER_VALUE = 5;
        // evento que se dispara cuando un chest cambia de estado

        public delegate void ChestQualityStatusChanged(QualityChest chestMem);
        public event ChestQualityStatusChanged OnChestQualityStatusChanged;

        // lista que contiene los chest
        private QualityChest[] qualityChests;

        // watchdog de los chest que necesitan colddown
        private IPriorityQueueHandle<Telegram> telegramHandler = null;

        // watchdogs pendientes por indice de chest
        private System.Collections.Generic.Dictionary<int, IPriorityQueueHandle<Telegram>> telegramHandlers = new System.Collections.Generic.Dictionary<int, IPriorityQueueHandle<Telegram>>();

        // tamaño de la lista
        private int qualityAllowLen;

        // fila de sequence
        private int sequenceRow;

        // player
        private Player p;

        #region Constructor
        /// <summary>
        /// Este constructor sirve para instanciar un ChestQuality dentro de la lista de chest de cada nivel. Se registra como entity 
        /// </summary>
        public ChestsController() : base(AdminID.getNextValidID())
        {
            Singleton<EntityManager>.Instance.registerEntity(this);
            init();
        }

        /// <summary>
        /// es para reutilizar chests e inyectar info externa
        /// </summary>
        public ChestsController(JSONNode qualityQuestNode, ChestSequenceQuality maxQualityHandled, Player p) : this()
        {
            this.qualityAllowLen = (int)maxQualityHandled + 1;
            this.p = p;
            if (!Constants.COC_VERSION)
                load(qualityQuestNode);
            else
                init();
        }
        #endregion

        #region Property methods
        /// <summary>
        /// Agrega el quest color.
        /// </summary>
        /// <param name="quality"></param>
        public void addChest(ChestSequenceQuality quality, int value, int triggerValue, int chestSeqRow, QChestState state, int coldDown)
        {
            qualityChests[(int)quality] = new QualityChest(quality, value, triggerValue, chestSeqRow, state, coldDown);
        }

        private void init()
        {
            int maxQualityHandled = this.qualityAllowLen;
            this.qualityChests = new QualityChest[maxQualityHandled];
            for (int i = 0; i < maxQualityHandled; ++i)
                this.qualityChests[i] = new QualityChest((ChestSequenceQuality)i, 0, TRIGGER_VALUE, this.getClampSeqRow(), QChestState.Active, 0);
        }
        #endregion

        #region Process methods
        /// <summary>
        /// updatea un chest, le updatea el cold down, este mensaje lo manda el watchdog sy da un lapso de tiempo que calculo, al llegar este tiempo 
        /// </summary>
        /// <param name="chest"></param>
        private void scheduleColdDownCallback(QualityChest chest)
        {
            double remainingSec = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(chest.getColdDownCT());
            if (remainingSec > 0) // seteo el evento si y solo si el CT es positivo
            {
                this.telegramHandler = SingletonMono<MessageDispatcher>.Instance.DispatchMsg(
                                            (int)remainingSec,
                                            0,
                                            this.id,
                                            MessageType.Msg_CallBack,
                                            (int)chest.getQuality(),
                                            false,
                                            false);
                this.telegramHandlers[(int)chest.getQuality()] = this.telegramHandler;
            }
        }

        public override bool handleMessage(Telegram telegram)
        {
            if (!base.handleMessage(telegram))
            {
                switch (telegram.msg)
                {
                    // llega el callback que un chest con colddown llego a cumplir su CT 
                    case MessageType.Msg_CallBack:
                        {
                            this.telegramHandler = null;
                            int chestCalledIndex = (int)telegram.extraInfo;
                            this.telegramHandlers.Remove(chestCalledIndex);
                            this.qualityChests[chestCalledIndex].setState(QChestState.Active);

                            // Si hay alguien observando .. etc
                            if (null != OnChestQualityStatusChanged) this.OnChestQualityStatusChanged(qualityChests[chestCalledIndex]);

                            return true; // return true, para que no siga iterando dentro de las entries y librarme de un error, situacion que no deberia de pasar, y en caso de pasar poder detectarlo de mano temprana
                        }
                    default:
                        break;
                }
            }
            return false;
        }
        #endregion

        #region Dispose methods
        public void dispose()
        {
            foreach (IPriorityQueueHandle<Telegram> handle in this.telegramHandlers.Values)
                if (handle != this.telegramHandler)
                    SingletonMono<MessageDispatcher>.Instance.DeleteMsg(handle, false);
            this.telegramHandlers.Clear();

            if (this.telegramHandler != null)
            {
                SingletonMono<MessageDispatcher>.Instance.DeleteMsg(this.telegramHandler, false);
                this.telegramHandler = null;
            }
        }
        #endregion

        #region IO methods

        /// <summary>
        /// sirve para reemplazar un set de chestes
        /// </summary>
        public void load(JSONNode chestN)
        {
            JSONNode chestsNode = chestN;
            if (chestsNode.Count == 0)
            {
                this.init();
                return;
            }

            this.sequenceRow = chestsNode["sq"].AsInt;
            JSONArray chestArrayNode = chestsNode["ar"].AsArray;
            int maxQualityHandled = this.qualityAllowLen;
            this.qualityChests = new QualityChest[maxQualityHandled];

            for (int i = 0; i < maxQualityHandled; ++i)
            {
                JSONNode chestQuality = chestArrayNode[i];

                int value = chestQuality["c"].AsInt;
                int stateIndex = chestQuality["s"].AsInt;
                int colddownCT = chestQuality["ct"].AsInt;

                this.qualityChests[i] = new QualityChest((ChestSequenceQuality)i, value, TRIGGER_VALUE, this.getClampSeqRow(), (QChestState)stateIndex, colddownCT);

                if (this.qualityChests[i].isInactive()) // si tiene colddown y ya lo cumplio le cambio el estado, si no queda en watchdog a la espera
                {
                    int diff = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(this.qualityChests[i].getColdDownCT());
                    if (diff > 0)
                    {
                        this.scheduleColdDownCallback(this.qualityChests[i]);
                    }
                    else // si ya cumplio lo pongo en estado ready
                        this.qualityChests[i].setState(QChestState.Active);
                }
            }
        }

        public void save()
        {
            JSONNode chestsNode = new JSONClass();
            chestsNode["sq"] = this.sequenceRow.ToString(); // para el progresador de la seq
            JSONArray chestArrayNode = new JSONArray();
            chestsNode["ar"] = chestArrayNode;

            int maxQualityHandled = this.qualityAllowLen;
            for (int i = 0; i < maxQualityHandled; ++i)
            {
                QualityChest chest = this.qualityChests[i];
                JSONNode chestQuality = new JSONClass();
                chestQuality["c"] = chest.getValue().ToString();
                chestQuality["s"] = ((int)chest.getState()).ToString();
                chestQuality["ct"] = chest.getColdDownCT().ToString();
                chestArrayNode.Add(chestQuality);
            }

            Client.sendCmd(Prot2D.Game.CMD.ChestsQuality, chestsNode.ToString());
        }

        /// <summary>
        /// este claim es el cuando toca el boton collect
        /// </summary>
        public void claim(ChestSequenceQuality chestQ)
        {
            int chestIndex = (int)chestQ;
            QualityChest chest = this.qualityChests[chestIndex];

            if (chest.isReady())
            {
                // esto lo hace igual aunque sea el de colddown
                ++this.sequenceRow; // incremento la cantidad de seq que claimie


                // generico
                chest.setValue(0);
                chest.setChestSeqRow(this.getClampSeqRow()); // <- la siguiente de la seq

                if (chest.allowsColdDownCT())
                {
                    int colddownCT = 0;
                    // este no lo deberia de cambiar nunca jeje
                    chest.setColdDownCT(colddownCT);
                    // as at load, a chest whose CT has passed is active at once
                    chest.setState(SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(colddownCT) > 0 ? QChestState.Inactive : QChestState.Active);
                    this.scheduleColdDownCallback(chest);

                }
                else
                    chest.setState(QChestState.Active); // <- la siguiente

                if (null != OnChestQualityStatusChanged)
                    OnChestQualityStatusChanged(chest);

                ++chestIndex;
                if (chestIndex < this.qualityChests.Length) // incremento al siguiente chest memoria a no instnaciar, 
                    this.addValue((ChestSequenceQuality)chestIndex, 1); //generico
                else // si llegue al final persisto
                    this.save(); 
                this.p.getTriggerSys().trigger(1 << 30);
            }
            else
                Debug.LogError("Quality chest '" + chestQ.ToString() + "' is not ready to claim");
        }

        /// <summary>
        /// este Open es cuando toca el cofre ya cumplio su trigger
        /// </summary>
        public void open(ChestSequenceQuality chestQ)
        {
            int chestIndex = (int)chestQ;
            QualityChest chest = this.qualityChests[chestIndex];

			if(chest.isReady() || SingletonMono<GameInfo>.Instance.playingTutorial)
			{
				p.getChestCardSystem().openChest(chest);
			}
        }

        public void addValue(ChestSequenceQuality chestQ, int value)
        {
            if (!Constants.COC_VERSION)
            {
                int chestIndex = (int)chestQ;
                QualityChest chest = this.qualityChests[chestIndex];


                if (chest.isActive()) // si esta activo no se hizo la quest entonces incremento
                {

                    int memValue = chest.getValue();
                    int triggerValue = chest.getTriggerValue();


                    chest.setValue(memValue + value);

                    if (chest.tryTrigger()) // si ahora hizo la quest la seteo como tal
                    {
                        chest.setValue(triggerValue);
                        chest.setState(QChestState.Ready);

                        if (null != OnChestQualityStatusChanged)
                            OnChestQualityStatusChanged(chest);
                    }
                    this.save(); //importante guardar el progreso de la quest que se esta haciendo
                }
            }
        }
        #endregion

        #region Getters
        public QualityChest[] getQualityChests()
        {
            return qualityChests;
        }

        public QualityChest getQualityChest(ChestSequenceQuality quality)
        {
            return qualityChests[(int)quality];
        }

        private int getClampSeqRow()
        {
            return this.sequenceRow % BaseModel<ChestSequenceModel>.getAllExcelRows().Length;
        }

        public int getSequenceIndex()
        {
            return this.sequenceRow;
        }

        #endregion
    }
}
