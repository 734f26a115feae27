/*
 * Holds one set of titration calibration settings: pH buffer values and their electrode voltages,
 * pump-tube flow rates at six fixed pump speeds, end-point and stop pH, sensitivity values, a
 * nested speed table and two pH calibration lines. Each property setter ignores an unchanged
 * value; otherwise it writes the field, tells the owning list through OnRecordChanged and sets
 * MemberModified. Serialize and DeSerialize write and read the fields in one fixed order after the
 * base class data, so the two methods must change together. GetPH turns a voltage into pH with one
 * of two cached lines, which InitialCalibrationConstants clears so that they are rebuilt.
 * IsCalibrationConstantsReasonable checks the ordering rules and reports the first failure in a
 * message box.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid;

namespace ProTitration
{
    /// <summary>
    /// Marked serializable, but persistence goes through the Serialize and DeSerialize overrides,
    /// which write named fields one by one after the MBRObj data.
    /// </summary>
    [Serializable()]
    public class CalibrationData : MBRObj
    {
        /// <summary>
        /// Raises an ItemChanged list event with this record's position in its owner list, so a
        /// bound view can refresh that row; it does nothing while OwnerList is null.
        /// </summary>
        public void OnRecordChanged()
        {
            if (OwnerList != null) OwnerList.OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, OwnerList.IndexOf(this)));
        }

        /// <summary>
        /// 最近的流速
        /// </summary>
        public float flowRate_Latest = -1;
        /// <summary>
        /// 最近性能取得AD值時間
        /// </summary>
        public DateTime dateTimeGetAD_Latest = DateTime.Now;

        /// <summary>
        /// 校正執行用 begin速度
        /// </summary>
        public float beginMoterSpeed = 25f;
        /// <summary>
        /// 泵搏回饋傳來，目前泵搏速度
        /// </summary>
        public float cur_MoterSpeed = -1f;
        /// <summary>
        /// 動態滴定速度表
        /// </summary>
        public MoterSpeedList moterSpeedList = null;
        /// <summary>
        /// 啟動執行滴定程式前，需由使用者確認
        /// </summary>
        public bool needConfirmToStart = true;

        /// <summary>
        /// PH電極校正日期
        /// </summary>
        public DateTime calibrationDateTime = DateTime.Now;
        /// <summary>
        /// PH電極名稱
        /// </summary>
        public string electrodeName = "";
        /// <summary>
        /// 量測 標準緩衝液的PH電壓
        /// </summary>
        public float pHAcidic = 4.01f;
        /// <summary>
        /// Voltages must fall as buffer pH rises (acidic above neutral above basic), because
        /// IsCalibrationConstantsReasonable rejects any other order and GetPH picks its line by
        /// comparing against the neutral voltage; the defaults 1169 &gt; -14.6 &gt; -1108 keep that
        /// order.
        /// </summary>
        public float pHAcidic_Votage = 1169; // mV
        public float pHNeutral = 7;          // 中性
        public float pHNeutral_Votage = -14.6f;            // mV
        public float pHBasic = 10;           // 10 12 13
        public float pHBasic_Votage = -1108;           // mV

        /// <summary>
        /// PH 量測線性公式
        /// </summary>
        public CaliLineList caliLineList_PH = null;

        /// <summary>
        /// 滴管名稱
        /// </summary>
        public string tubeName = "";
        /// <summary>
        /// 量測 各速度的實流量
        /// </summary>
        public float speed_1_ml_min = 0.1f;
        /// <summary>
        /// Each speed field holds the measured flow at that pump speed percentage, and
        /// IsCalibrationConstantsReasonable requires the six values to rise strictly from speed 1
        /// to speed 100; the defaults are each the speed divided by ten.
        /// </summary>
        public float speed_5_ml_min = 0.5f;
        public float speed_10_ml_min = 1;
        public float speed_25_ml_min = 2.5f;
        public float speed_50_ml_min = 5;
        public float speed_100_ml_min = 10;

        /// <summary>
        /// 當量點判定 pH值
        /// </summary>
        public float pH_EndPoint = 8.1f;
        /// <summary>
        /// 停止滴定的PH值
        /// </summary>
        public float pH_toStop = 8.6f;

        /// <summary>
        /// 啟動自動當量點判定
        /// </summary>
        public bool autoEndPointDetermination = false;

        /// <summary>
        /// 靈敏度 曲線峯值
        /// </summary>
        public float sensitivity_Amplitude_Der2 = 80f;
        /// <summary>
        /// 靈敏度 滴定終點前最少延伸滴定體積
        /// </summary>
        public float sensitivity_TitrationVolume = 0.5f;

        /// <summary>
        /// Builds both nested lists, so moterSpeedList and caliLineList_PH are never null after
        /// construction.
        /// </summary>
        public CalibrationData(object parent)
            : base(parent)
        {
            moterSpeedList = new MoterSpeedList(this);
            caliLineList_PH = new CaliLineList(this);
            // Exactly two lines are added because GetPH indexes caliLineList_PH[0] for the acidic
            // side and caliLineList_PH[1] for the basic side.
            for (int i = 0; i < 2; i++) caliLineList_PH.Add(new CaliLine(caliLineList_PH));
        }
        /// <summary>
        /// Copies the stored settings only; flowRate_Latest, dateTimeGetAD_Latest, cur_MoterSpeed
        /// and the owner list stay as they were. It writes fields directly, so no change event
        /// fires and MemberModified is left untouched.
        /// </summary>
        public void CopyFrom(CalibrationData calibrationData)
        {
            this.beginMoterSpeed = calibrationData.beginMoterSpeed;
            // The nested lists are filled through their own CopyFrom, so this record keeps its own
            // list instances rather than sharing the source's.
            this.moterSpeedList.CopyFrom(calibrationData.moterSpeedList);
            this.needConfirmToStart = calibrationData.needConfirmToStart;

            this.calibrationDateTime = calibrationData.calibrationDateTime;
            this.electrodeName = calibrationData.electrodeName;
            this.pHAcidic = calibrationData.pHAcidic;
            this.pHAcidic_Votage = calibrationData.pHAcidic_Votage;
            this.pHNeutral = calibrationData.pHNeutral;
            this.pHNeutral_Votage = calibrationData.pHNeutral_Votage;
            this.pHBasic = calibrationData.pHBasic;
            this.pHBasic_Votage = calibrationData.pHBasic_Votage;
            this.caliLineList_PH.CopyFrom(calibrationData.caliLineList_PH);

            this.tubeName = calibrationData.tubeName;
            this.speed_1_ml_min = calibrationData.speed_1_ml_min;
            this.speed_5_ml_min = calibrationData.speed_5_ml_min;
            this.speed_10_ml_min = calibrationData.speed_10_ml_min;
            this.speed_25_ml_min = calibrationData.speed_25_ml_min;
            this.speed_50_ml_min = calibrationData.speed_50_ml_min;
            this.speed_100_ml_min = calibrationData.speed_100_ml_min;

            this.autoEndPointDetermination = calibrationData.autoEndPointDetermination;

            this.pH_EndPoint = calibrationData.pH_EndPoint;
            this.pH_toStop = calibrationData.pH_toStop;

            this.sensitivity_Amplitude_Der2 = calibrationData.sensitivity_Amplitude_Der2;
            this.sensitivity_TitrationVolume = calibrationData.sensitivity_TitrationVolume;
        }
        /// <summary>
        /// The write order here is the stream format; the runtime values flowRate_Latest,
        /// dateTimeGetAD_Latest and cur_MoterSpeed are not written.
        /// </summary>
        public override void Serialize(Stream stream, IFormatter formatter)
        {
            // Base data goes first, since DeSerialize reads it first.
            base.Serialize(stream, formatter);
            formatter.Serialize(stream, beginMoterSpeed);
            // The speed table is written in place between two scalar fields, so its own format is
            // part of this record's layout.
            moterSpeedList.Serialize(stream, formatter);
            formatter.Serialize(stream, needConfirmToStart);

            formatter.Serialize(stream, calibrationDateTime);
            formatter.Serialize(stream, electrodeName);
            formatter.Serialize(stream, pHAcidic);
            formatter.Serialize(stream, pHAcidic_Votage);
            formatter.Serialize(stream, pHNeutral);
            formatter.Serialize(stream, pHNeutral_Votage);
            formatter.Serialize(stream, pHBasic);
            formatter.Serialize(stream, pHBasic_Votage);
            // The calibration lines are written with the buffer data, so a reloaded record keeps
            // any slope and intercept it had already cached.
            caliLineList_PH.Serialize(stream, formatter);

            formatter.Serialize(stream, tubeName);
            formatter.Serialize(stream, speed_1_ml_min);
            formatter.Serialize(stream, speed_5_ml_min);
            formatter.Serialize(stream, speed_10_ml_min);
            formatter.Serialize(stream, speed_25_ml_min);
            formatter.Serialize(stream, speed_50_ml_min);
            formatter.Serialize(stream, speed_100_ml_min);

            // This flag comes before pH_EndPoint in the stream, which is not the order the fields
            // are declared in; DeSerialize follows the stream order.
            formatter.Serialize(stream, autoEndPointDetermination);
            formatter.Serialize(stream, pH_EndPoint);
            formatter.Serialize(stream, pH_toStop);

            formatter.Serialize(stream, sensitivity_Amplitude_Der2);
            formatter.Serialize(stream, sensitivity_TitrationVolume);
        }
        /// <summary>
        /// Reads each value in exactly the order Serialize wrote it; a stream with another layout
        /// makes a cast throw InvalidCastException, and any formatter or cast exception leaves the
        /// record partly loaded.
        /// </summary>
        public override bool DeSerialize(Stream stream, IFormatter formatter)
        {
            // Must stay first to match Serialize, which writes the base data before anything else.
            base.DeSerialize(stream, formatter);
            beginMoterSpeed = (float)formatter.Deserialize(stream);
            // The nested lists load into the instances made by the constructor.
            moterSpeedList.DeSerialize(stream, formatter);
            needConfirmToStart = (bool)formatter.Deserialize(stream);

            calibrationDateTime = (DateTime)formatter.Deserialize(stream);
            electrodeName = (string)formatter.Deserialize(stream);
            pHAcidic = (float)formatter.Deserialize(stream);
            pHAcidic_Votage = (float)formatter.Deserialize(stream);
            pHNeutral = (float)formatter.Deserialize(stream);
            pHNeutral_Votage = (float)formatter.Deserialize(stream);
            pHBasic = (float)formatter.Deserialize(stream);
            pHBasic_Votage = (float)formatter.Deserialize(stream);
            caliLineList_PH.DeSerialize(stream, formatter);

            tubeName = (string)formatter.Deserialize(stream);
            speed_1_ml_min = (float)formatter.Deserialize(stream);
            speed_5_ml_min = (float)formatter.Deserialize(stream);
            speed_10_ml_min = (float)formatter.Deserialize(stream);
            speed_25_ml_min = (float)formatter.Deserialize(stream);
            speed_50_ml_min = (float)formatter.Deserialize(stream);
            speed_100_ml_min = (float)formatter.Deserialize(stream);

            autoEndPointDetermination = (bool)formatter.Deserialize(stream);
            pH_EndPoint = (float)formatter.Deserialize(stream);
            pH_toStop = (float)formatter.Deserialize(stream);

            sensitivity_Amplitude_Der2 = (float)formatter.Deserialize(stream);
            sensitivity_TitrationVolume = (float)formatter.Deserialize(stream);

            // Loaded values count as saved state; fields are assigned directly, so no setter
            // raised a change event or set the flag during loading.
            MemberModified = false;
            // Returns true whenever every read above succeeded.
            return true;
        }

        /// <summary>
        /// Stays null until a list assigns it; OnRecordChanged reports nothing while it is null.
        /// </summary>
        CalibrationDataList ownerList = null;
        internal CalibrationDataList OwnerList
        {
            get { return ownerList; }
            set { ownerList = value; }
        }

        /// <summary>
        /// 啟動執行滴定程式前，需由使用者確認
        /// </summary>
        public bool NeedConfirmToStart
        {
            get
            {
                return needConfirmToStart;
            }
            set
            {
                // The equality check keeps an assignment of the current value from raising a list
                // change and marking the record modified; every setter below follows the same
                // pattern, and for floats the comparison is exact.
                if (NeedConfirmToStart == value) return;
                needConfirmToStart = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// PH電極校正日期
        /// </summary>
        public DateTime CalibrationDateTime
        {
            get
            {
                return calibrationDateTime;
            }
            set
            {
                if (CalibrationDateTime == value) return;
                calibrationDateTime = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 設定 PH 校正 量測 PH 值 及電壓
        /// </summary>
        public string PHCalibrationSetting
        {
            // Read-only and always empty; it carries no value of its own.
            get
            {
                return "";
            }
        }

        /// <summary>
        /// 校正數值用 電極名稱
        /// </summary>
        public string ElectrodeName
        {
            get
            {
                return electrodeName;
            }
            set
            {
                if (ElectrodeName == value) return;
                electrodeName = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 量測 標準緩衝液的PH 值
        /// </summary>
        public float PHAcidic
        {
            get
            {
                return pHAcidic;
            }
            set
            {
                if (PHAcidic == value) return;
                // Changing a buffer pH or voltage does not clear the cached calibration lines, so
                // GetPH uses the new value only after InitialCalibrationConstants resets them.
                pHAcidic = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 量測 標準緩衝液的PH 電壓
        /// </summary>
        public float PHAcidic_Votage
        {
            get
            {
                return pHAcidic_Votage;
            }
            set
            {
                if (PHAcidic_Votage == value) return;
                pHAcidic_Votage = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 量測 中性標準緩衝液的PH 值
        /// </summary>
        public float PHNeutral
        {
            get
            {
                return pHNeutral;
            }
            set
            {
                if (PHNeutral == value) return;
                pHNeutral = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 量測 中性標準緩衝液的PH 電壓
        /// </summary>
        public float PHNeutral_Votage
        {
            get
            {
                return pHNeutral_Votage;
            }
            set
            {
                if (PHNeutral_Votage == value) return;
                pHNeutral_Votage = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 量測 強鹼性標準緩衝液的PH 值
        /// </summary>
        public float PHBasic
        {
            get
            {
                return pHBasic;
            }
            set
            {
                if (PHBasic == value) return;
                pHBasic = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 量測 強鹼性標準緩衝液的PH 電壓
        /// </summary>
        public float PHBasic_Votage
        {
            get
            {
                return pHBasic_Votage;
            }
            set
            {
                if (PHBasic_Votage == value) return;
                pHBasic_Votage = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 泵搏滴管 流量 校正設定
        /// </summary>
        public string FlowRateCalibrationSetting
        { 
            get
            {
                // Read-only and always empty, like PHCalibrationSetting.
                return "";
            }
        }

        /// <summary>
        /// 滴管名稱
        /// </summary>
        public string TubeName
        {
            get
            {
                return tubeName;
            }
            set
            {
                if (TubeName == value) return;
                tubeName = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }
        /// <summary>
        /// 泵搏速度(%) 1 下之 體積流率
        /// </summary>
        public float Speed_1_ml_min
        {
            get
            {
                return speed_1_ml_min;
            }
            set
            {
                if (Speed_1_ml_min == value) return;
                speed_1_ml_min = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 泵搏速度(%) 5 下之 體積流率
        /// </summary>
        public float Speed_5_ml_min
        {
            get
            {
                return speed_5_ml_min;
            }
            set
            {
                if (Speed_5_ml_min == value) return;
                speed_5_ml_min = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 泵搏速度(%) 10 下之 體積流率
        /// </summary>
        public float Speed_10_ml_min
        {
            get
            {
                return speed_10_ml_min;
            }
            set
            {
                if (Speed_10_ml_min == value) return;
                speed_10_ml_min = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 泵搏速度(%) 25 下之 體積流率
        /// </summary>
        public float Speed_25_ml_min
        {
            get
            {
                return speed_25_ml_min;
            }
            set
            {
                if (Speed_25_ml_min == value) return;
                speed_25_ml_min = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 泵搏速度(%) 50 下之 體積流率
        /// </summary>
        public float Speed_50_ml_min
        {
            get
            {
                return speed_50_ml_min;
            }
            set
            {
                if (Speed_50_ml_min == value) return;
                speed_50_ml_min = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 泵搏速度(%) 100 下之 體積流率
        /// </summary>
        public float Speed_100_ml_min
        {
            get
            {
                return speed_100_ml_min;
            }
            set
            {
                if (Speed_100_ml_min == value) return;
                speed_100_ml_min = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 動態滴定速度表設定
        /// </summary>
        public string MoterSpeedListSetting
        {
            get
            {
                // Read-only and always returns the fixed text "編輯"; the table itself is held in
                // moterSpeedList.
                return "編輯";
            }
        }

        /// <summary>
        /// 啟動自動當量點判定
        /// </summary>
        public bool AutoEndPointDetermination
        {
            get
            {
                return autoEndPointDetermination;
            }
            set
            {
                if (AutoEndPointDetermination == value) return;
                autoEndPointDetermination = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 當量點判定 pH值
        /// </summary>
        public float PH_EndPoint
        {
            get
            {
                return pH_EndPoint;
            }
            set
            {
                if (PH_EndPoint == value) return;
                pH_EndPoint = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 停止滴定的 pH值
        /// </summary>
        public float PH_toStop
        {
            get
            {
                return pH_toStop;
            }
            set
            {
                if (PH_toStop == value) return;
                pH_toStop = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 自動滴定參數設定
        /// </summary>
        public string TitrationSetting
        {
            get
            {
                // Read-only and always empty.
                return "";
            }
        }

        /// <summary>
        /// 校正執行用 begin速度
        /// </summary>
        public float BeginMoterSpeed
        {
            get
            {
                return beginMoterSpeed;
            }
            set
            {
                if (BeginMoterSpeed == value) return;
                beginMoterSpeed = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 靈敏度 曲線峯值
        /// </summary>
        public float Sensitivity_Amplitude_Der2
        {
            get
            {
                return sensitivity_Amplitude_Der2;
            }
            set
            {
                if (Sensitivity_Amplitude_Der2 == value) return;
                sensitivity_Amplitude_Der2 = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 靈敏度 滴定終點前最少延伸滴定體積
        /// </summary>
        public float Sensitivity_TitrationVolume
        {
            get
            {
                return sensitivity_TitrationVolume;
            }
            set
            {
                if (Sensitivity_TitrationVolume == value) return;
                sensitivity_TitrationVolume = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// 在清單中從0開始的編號。
        /// </summary>
        public int IndexInList
        {
            get
            {
                // Uses the constructor's parent rather than OwnerList; the cast throws when parent
                // is some other type, and a null parent makes the IndexOf call throw.
                CalibrationDataList cList = (CalibrationDataList)parent;
                return cList.IndexOf(this);
            }
        }
        /// <summary>
        /// 在清單中從1開始的編號。
        /// </summary>
        public int IndexInList_1_Based
        {
            get
            {
                CalibrationDataList cList = (CalibrationDataList)parent;
                // The same lookup plus one, so the first record gives 1.
                return cList.IndexOf(this) + 1;
            }
        }

        /// <summary>
        /// 取得 PH
        /// </summary>
        /// <param name="ad_volt_0"> PH 比較電極的 AD 數值 </param>
        /// <returns> PH </returns>
        public float GetPH(float ad_volt_0)
        {
            // Voltages below the neutral voltage lie on the basic side and use line [1], drawn
            // through the neutral and basic buffer points; all others use line [0], drawn through
            // the acidic and neutral points.
            if (ad_volt_0 < pHNeutral_Votage)
            {
                // An intercept of -1 marks a line whose constants are not yet computed, so they
                // are worked out once and then reused until InitialCalibrationConstants resets
                // them.
                if (caliLineList_PH[1].interception == -1)
                {
                    // With the defaults, slope = (10-7)/(-1108+14.6) ≈ -0.002744 and intercept =
                    // 10 - (-0.002744)(-1108) ≈ 6.960, so -500 mV gives about 8.33 pH and -14.6 mV
                    // gives 7.00. Equal voltages would divide by zero, which
                    // IsCalibrationConstantsReasonable rejects.
                    caliLineList_PH[1].slope = (pHBasic - pHNeutral) / (pHBasic_Votage - pHNeutral_Votage);
                    caliLineList_PH[1].interception = pHBasic - caliLineList_PH[1].slope * pHBasic_Votage;
                }
                return caliLineList_PH[1].slope * ad_volt_0 + caliLineList_PH[1].interception;
            }
            else if (ad_volt_0 >= pHNeutral_Votage)
            {
                if (caliLineList_PH[0].interception == -1)
                {
                    // With the defaults, slope = (7-4.01)/(-14.6-1169) ≈ -0.002526 and intercept ≈
                    // 6.963, so 0 mV reads about 6.96 pH and 1169 mV reads 4.01.
                    caliLineList_PH[0].slope = (pHNeutral - pHAcidic) / (pHNeutral_Votage - pHAcidic_Votage);
                    caliLineList_PH[0].interception = pHNeutral - caliLineList_PH[0].slope * pHNeutral_Votage;
                }
                return caliLineList_PH[0].slope * ad_volt_0 + caliLineList_PH[0].interception;
            }
            // Reached only when ad_volt_0 is NaN, because both comparisons above are false for
            // NaN.
            return -1;
        }

        /// <summary>
        /// 速度 轉換 ml/min
        /// </summary>
        /// <param name="moterSpeed"> 速度 </param>
        /// <returns> ml/min </returns>
        public float GetFlowRate(float moterSpeed)
        {
            // Only the six calibrated speeds match, and the comparison is exact: 25 returns
            // speed_25_ml_min, but 30 or 24.9 returns -1, with no interpolation between points.
            if (moterSpeed == 1)
            {
                return speed_1_ml_min;
            }
            else if (moterSpeed == 5)
            {
                return speed_5_ml_min;
            }
            else if (moterSpeed == 10)
            {
                return speed_10_ml_min;
            }
            else if (moterSpeed == 25)
            {
                return speed_25_ml_min;
            }
            else if (moterSpeed == 50)
            {
                return speed_50_ml_min;
            }
            else if (moterSpeed == 100)
            {
                return speed_100_ml_min;
            }
            return -1;
        }

        /// <summary>
        /// PH 線性化公式常數 重置 
        /// </summary>
        public void InitialCalibrationConstants()
        {
            // Sets slope and intercept of every line to -1, the marker GetPH checks, so the next
            // GetPH call rebuilds each line from the current buffer values.
            for (int i = 0; i < caliLineList_PH.Count; i++)
            {
                caliLineList_PH[i].slope = -1;
                caliLineList_PH[i].interception = -1;
            }
        }

        /// <summary>
        /// 確認是否合理
        /// </summary>
        /// <returns></returns>
        public bool IsCalibrationConstantsReasonable()
        {
            // Buffer pH values must rise strictly from acidic to neutral to basic; equal values
            // would give a zero pH span for a line.
            if (pHNeutral <= pHAcidic || pHBasic <= pHNeutral)
            {
                MessageBox.Show("一個或多個 標準緩衝液的PH電壓量測 不合理");
                return false;
            }
            // Voltages must fall strictly as pH rises, which also keeps each line's voltage span
            // non-zero for the slope division in GetPH.
            if (pHNeutral_Votage >= pHAcidic_Votage || pHBasic_Votage >= pHNeutral_Votage)
            {
                MessageBox.Show("一個或多個 標準緩衝液的PH電壓量測 不合理");
                return false;
            }
            // Flow rates must rise strictly with pump speed.
            if (speed_5_ml_min <= speed_1_ml_min || speed_10_ml_min <= speed_5_ml_min || speed_25_ml_min <= speed_10_ml_min || speed_50_ml_min <= speed_25_ml_min || speed_100_ml_min <= speed_50_ml_min)
            {
                MessageBox.Show("一個或多個 標準緩衝液的PH電壓量測 不合理");
                return false;
            }
            // With an empty speed table this check is skipped. Otherwise the first row's pH gives
            // the direction: below the end point means pH is expected to rise, so the stop pH must
            // lie above the end point; otherwise it must lie below.
            if (moterSpeedList.Count > 0)
            {
                // With the defaults 8.1 and 8.6, a first row at pH 3 passes, while a first row at
                // pH 12 fails because the stop pH is not below the end point.
                if (moterSpeedList[0].pH < pH_EndPoint)
                {
                    if (pH_EndPoint >= pH_toStop)
                    {
                        MessageBox.Show("當量點判定PH值 或 停止滴定的PH值 或動態滴定速度表 不合理");
                        return false;
                    }
                }
                else
                {
                    if (pH_EndPoint <= pH_toStop)
                    {
                        MessageBox.Show("當量點判定PH值 或 停止滴定的PH值 或動態滴定速度表 不合理");
                        return false;
                    }
                }
            }
            // Reached only when every check passed; each failure returns false after showing one
            // message.
            return true;
        }
    }
}
