/*
 * Lets the user edit a private copy of one device group's calibration data in a vertical grid,
 * with one record per channel: pH buffer values and electrode voltages, pump flow rates at fixed
 * motor speeds, and titration end-point settings. A single action button above the grid follows
 * the focused row. On a voltage row it starts a worker thread that keeps reading every channel's
 * electrode voltage into that field. On a speed row it starts a worker thread that runs the
 * titration motor at that speed and times the run, and when that run is stopped the user types
 * each channel's collected volume, which is divided by the minutes. While either thread reference
 * is non-null, focus changes leave the row name and the button alone, and a click stops the run
 * through its ManualResetEvent. OK copies the edited list back to the device only when the list
 * reports reasonable constants.
 */
namespace ProTitration
{
  using System;
  using System.Drawing;
  using System.Threading;
  using System.ComponentModel;
  using System.Windows.Forms;

  using DevExpress.XtraGrid.Columns;
  using DevExpress.XtraGrid.Views.Grid;
  using DevExpress.XtraGrid.Views.Layout;
  using DevExpress.XtraGrid.Views.Card;

  using DevExpress.XtraEditors.Repository;
  using DevExpress.XtraVerticalGrid.Rows;


  /// <summary>
  /// Dialog closed by setting DialogResult from OK or Cancel; edits go to the calibrationDataList
  /// field and reach the device's list only through button_OK_Click.
  /// </summary>
  public class CalibrationDataForm : System.Windows.Forms.Form
  {
    private DevExpress.XtraVerticalGrid.VGridControl vGridControl_CalibrationData;
    private System.Windows.Forms.Button button_OK;
    private System.Windows.Forms.Button button_Cancel;
    private System.Windows.Forms.Button button_ActionForFocusedCell;
    /// <summary>
    /// Supplies deviceList, from which both worker threads take the device at
    /// used_Device.IndexInList.
    /// </summary>
    public MainForm mainForm = null;
    /// <summary>
    /// Bound to the grid; entry i is grid record i, and the electrode thread reads GetAD(i) into
    /// it, so each entry index is also a device input index.
    /// </summary>
    public CalibrationDataList calibrationDataList = null;
    /// <summary>
    /// Owner of the list being edited; re-read from the list's parent in UpdateFocusedRowName, and
    /// the target of the copy made on OK.
    /// </summary>
    public Used_Device used_Device = null;
    private System.ComponentModel.Container components = null;
    /// <summary>
    /// Kept so ValidatingEditor can accept a BeginMoterSpeed value only if it is one of the items
    /// this combo box lists.
    /// </summary>
    public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_BeginMoterSpeed = null;
    /// <summary>
    /// Assigned at the end of Load; worker threads pass it to BeginInvoke so the button text
    /// changes on the UI thread.
    /// </summary>
    public Update_button_ActionForFocusedCell_Text_Delegate update_button_ActionForFocusedCell_Text_Delegate = null;
    /// <summary>
    /// Non-null while an electrode run is active; the click handler and UpdateFocusedRowName treat
    /// non-null as running, and the thread clears it itself when its loop ends.
    /// </summary>
    public Thread continousMeasureElectrode = null;
    /// <summary>
    /// Starts signalled, and the loop runs while it stays signalled, so Reset asks the thread to
    /// stop; the thread Sets it again on exit so the next run can start.
    /// </summary>
    public ManualResetEvent isNotAskedToStop_continousMeasureElectrode = new ManualResetEvent(true);
    /// <summary>
    /// Same role as the electrode reference, but for flow runs; the click handler joins this thread
    /// before it reads the elapsed minutes.
    /// </summary>
    public Thread continousMeasureFlowRate = null;
    /// <summary>
    /// Opposite sense to the electrode event: it starts unsignalled, Set asks the flow thread to
    /// stop, and the thread Resets it on exit.
    /// </summary>
    public ManualResetEvent isAskedToStop_continousMeasureFlowRate = new ManualResetEvent(false);

    /// <summary>
    /// Elapsed minutes of the latest flow run, written by the flow thread once per second and when
    /// it stops the motor. Each run sets it to -1 until its motor runs, and it is the divisor when
    /// measured volumes become flow rates.
    /// </summary>
    private float timeElapsed_ContinousMeasureFlowRate = -1.0F;
    /// <summary>
    /// Set on the UI thread, but read by both worker threads to decide which field to write and
    /// which label to show; it is not changed while either of them runs.
    /// </summary>
    private string focusedRowName = "";

    /// <summary>
    /// Index of the focused grid record, that is of one channel's entry; refreshed in
    /// UpdateFocusedRowName.
    /// </summary>
    public int focusedRecord = -1;

    /// <summary>
    /// Signature of Update_button_ActionForFocusedCell_Text, the method the worker threads marshal
    /// to the UI thread.
    /// </summary>
    public delegate void Update_button_ActionForFocusedCell_Text_Delegate(string newText);

    public CalibrationDataForm(CalibrationDataList calibrationDataList, MainForm mainForm)
    {
      InitializeComponent();
      this.mainForm = mainForm;
      // The device group whose list is edited; its 1-based index appears in the window title.
      this.used_Device = (Used_Device)calibrationDataList.Get_ParentObject("Used_Device");
      // The grid is bound to a new list with the same parent, filled by CopyFrom from the list
      // passed in; button_OK_Click copies it back.
      this.calibrationDataList = new CalibrationDataList(calibrationDataList.parent);
      this.calibrationDataList.CopyFrom(calibrationDataList);
      vGridControl_CalibrationData.DataSource = this.calibrationDataList;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.vGridControl_CalibrationData = new DevExpress.XtraVerticalGrid.VGridControl();
      this.button_OK = new System.Windows.Forms.Button();
      this.button_Cancel = new System.Windows.Forms.Button();
      this.button_ActionForFocusedCell = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.vGridControl_CalibrationData)).BeginInit();
      this.SuspendLayout();
      // 
      // vGridControl_CalibrationData
      // 
      this.vGridControl_CalibrationData.Location = new System.Drawing.Point(16, 40);
      this.vGridControl_CalibrationData.Name = "vGridControl_CalibrationData";
      this.vGridControl_CalibrationData.Size = new System.Drawing.Size(1000, 632);
      this.vGridControl_CalibrationData.TabIndex = 0;
      this.vGridControl_CalibrationData.Text = "vGridControl1";
      this.vGridControl_CalibrationData.FocusedRecordChanged += new DevExpress.XtraVerticalGrid.Events.IndexChangedEventHandler(this.vGridControl_CalibrationData_FocusedRecordChanged);
      this.vGridControl_CalibrationData.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.vGridControl_CalibrationData_ValidatingEditor);
      this.vGridControl_CalibrationData.MouseDown += new System.Windows.Forms.MouseEventHandler(this.vGridControl_CalibrationData_MouseDown);
      this.vGridControl_CalibrationData.FocusedRowChanged += new DevExpress.XtraVerticalGrid.Events.FocusedRowChangedEventHandler(this.vGridControl_CalibrationData_FocusedRowChanged);
      this.vGridControl_CalibrationData.ShownEditor += new System.EventHandler(this.vGridControl_CalibrationData_ShownEditor);
      // 
      // button_OK
      // 
      this.button_OK.Location = new System.Drawing.Point(536, 680);
      this.button_OK.Name = "button_OK";
      this.button_OK.Size = new System.Drawing.Size(120, 40);
      this.button_OK.TabIndex = 1;
      this.button_OK.Text = "OK";
      this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
      // 
      // button_Cancel
      // 
      this.button_Cancel.Location = new System.Drawing.Point(336, 688);
      this.button_Cancel.Name = "button_Cancel";
      this.button_Cancel.Size = new System.Drawing.Size(88, 24);
      this.button_Cancel.TabIndex = 2;
      this.button_Cancel.Text = "Cancel";
      this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
      // 
      // button_ActionForFocusedCell
      // 
      this.button_ActionForFocusedCell.Location = new System.Drawing.Point(16, 0);
      this.button_ActionForFocusedCell.Name = "button_ActionForFocusedCell";
      this.button_ActionForFocusedCell.Size = new System.Drawing.Size(776, 32);
      this.button_ActionForFocusedCell.TabIndex = 3;
      this.button_ActionForFocusedCell.Text = "Action for focused Cell";
      this.button_ActionForFocusedCell.Click += new System.EventHandler(this.button_ActionForFocusedCell_Click);
      // 
      // CalibrationDataForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
      this.ClientSize = new System.Drawing.Size(1028, 746);
      this.ControlBox = false;
      this.Controls.Add(this.button_ActionForFocusedCell);
      this.Controls.Add(this.button_Cancel);
      this.Controls.Add(this.button_OK);
      this.Controls.Add(this.vGridControl_CalibrationData);
      this.Name = "CalibrationDataForm";
      this.Text = "流量及PH值校正數據";
      this.SizeChanged += new System.EventHandler(this.CalibrationDataForm_SizeChanged);
      this.Load += new System.EventHandler(this.CalibrationDataForm_Load);
      this.Closed += new System.EventHandler(this.CalibrationDataForm_Closed);
      ((System.ComponentModel.ISupportInitialize)(this.vGridControl_CalibrationData)).EndInit();
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Empty; the control positions set in InitializeComponent do not change with the size.
    /// </summary>
    private void CalibrationDataForm_SizeChanged(object sender, System.EventArgs e)
    {
    }

    private void CalibrationDataForm_Load(object sender, System.EventArgs e)
    {
      // The title shows the group's 1-based index; UpdateFocusedRowName rebuilds it and appends
      // the focused row's caption.
      this.Text = "流量及PH值校正數據" + "  (第 " + this.used_Device.IndexInList_1_Based.ToString() + " 組)";

      // Stays disabled until a voltage or speed row gets focus.
      this.button_ActionForFocusedCell.Enabled = false;

      this.vGridControl_CalibrationData.RowHeaderWidth = 250;
      this.vGridControl_CalibrationData.RecordWidth = 120;

      // Each EditorRow binds to the list entries' property of the same name; the Name set on some
      // rows below is what FocusedRow.Name and Rows[name] match in the handlers.
      EditorRow aRow = new EditorRow("IndexInList_1_Based");
      aRow.Properties.Caption = "通道";
      aRow.Properties.ReadOnly = true;
      this.vGridControl_CalibrationData.Rows.Add(aRow);

      aRow = new EditorRow("CalibrationDateTime");
      aRow.Properties.Caption = "校正時間";
      this.vGridControl_CalibrationData.Rows.Add(aRow);



      aRow = new EditorRow("PHCalibrationSetting");
      aRow.Properties.Caption = "";
      this.vGridControl_CalibrationData.Rows.Add(aRow);
      aRow = new EditorRow("PHCalibrationSetting");
      aRow.Properties.Caption = "電極 PH 校正設定";
      this.vGridControl_CalibrationData.Rows.Add(aRow);

      aRow = new EditorRow("ElectrodeName");
      aRow.Properties.Caption = "電極名稱";
      this.vGridControl_CalibrationData.Rows.Add(aRow);

      aRow = new EditorRow("PHAcidic");
      aRow.Properties.Caption = "酸性 標準緩衝液的PH值";
      aRow.Name = "PHAcidic";
      RepositoryItemComboBox repositoryItemComboBox = new RepositoryItemComboBox();
      repositoryItemComboBox.Items.Add(4.01F);
      aRow.Properties.RowEdit = repositoryItemComboBox;
      this.vGridControl_CalibrationData.Rows.Add(aRow);

      // A row Name containing Votage enables the button; the electrode thread then writes
      // pHAcidic_Votage, pHNeutral_Votage or pHBasic_Votage according to the exact name.
      aRow = new EditorRow("PHAcidic_Votage");
      aRow.Properties.Caption = "量測  酸性 標準緩衝液的 PH電極輸出電壓";
      aRow.Name = "PHAcidic_Votage";
      repositoryItemComboBox = new RepositoryItemComboBox();
      repositoryItemComboBox.Items.Add(1);
      repositoryItemComboBox.Items.Add(10);
      aRow.Properties.RowEdit = repositoryItemComboBox;
      this.vGridControl_CalibrationData.Rows.Add(aRow);


      aRow = new EditorRow("PHNeutral");
      aRow.Properties.Caption = "中性 標準緩衝液的PH值";
      aRow.Name = "PHNeutral";
      repositoryItemComboBox = new RepositoryItemComboBox();
      repositoryItemComboBox.Items.Add(7F);
      this.vGridControl_CalibrationData.Rows.Add(aRow);

      aRow = new EditorRow("PHNeutral_Votage");
      aRow.Properties.Caption = "量測  中性 標準緩衝液的 PH電極輸出電壓";
      aRow.Name = "PHNeutral_Votage";
      repositoryItemComboBox = new RepositoryItemComboBox();
      repositoryItemComboBox.Items.Add(1);
      repositoryItemComboBox.Items.Add(10);
      this.vGridControl_CalibrationData.Rows.Add(aRow);


      aRow = new EditorRow("PHBasic");
      aRow.Properties.Caption = "鹼性 標準緩衝液的PH值";
      aRow.Name = "PHBasic";
      repositoryItemComboBox = new RepositoryItemComboBox();
      repositoryItemComboBox.Items.Add(10F);
      this.vGridControl_CalibrationData.Rows.Add(aRow);

      aRow = new EditorRow("PHBasic_Votage");
      aRow.Properties.Caption = "量測  鹼性 標準緩衝液的 PH電極輸出電壓";
      aRow.Name = "PHBasic_Votage";
      repositoryItemComboBox = new RepositoryItemComboBox();
      repositoryItemComboBox.Items.Add(1);
      repositoryItemComboBox.Items.Add(10);
      this.vGridControl_CalibrationData.Rows.Add(aRow);


      aRow = new EditorRow("FlowRateCalibrationSetting");
      aRow.Properties.Caption = "";
      this.vGridControl_CalibrationData.Rows.Add(aRow);
      aRow = new EditorRow("FlowRateCalibrationSetting");
      aRow.Properties.Caption = "滴定馬達流量 校正設定";
      this.vGridControl_CalibrationData.Rows.Add(aRow);

      aRow = new EditorRow("TubeName");
      aRow.Properties.Caption = "輸液管名稱,尺寸";
      this.vGridControl_CalibrationData.Rows.Add(aRow);

      // A row Name containing Speed enables the button; the exact name sets the motor speed, e.g.
      // 1 for Speed_1_ml_min, and picks the field that receives the measured rate.
      aRow = new EditorRow("Speed_1_ml_min");
      aRow.Properties.Caption = "滴定馬達速度為 1 時的流率(mL/min)";
      aRow.Name = "Speed_1_ml_min";
      repositoryItemComboBox = new RepositoryItemComboBox();
      repositoryItemComboBox.Items.Add(1);
      this.vGridControl_CalibrationData.Rows.Add(aRow);

      aRow = new EditorRow("Speed_5_ml_min");
      aRow.Properties.Caption = "滴定馬達速度為 5 時的流率(mL/min)";
      aRow.Name = "Speed_5_ml_min";
      repositoryItemComboBox = new RepositoryItemComboBox();
      repositoryItemComboBox.Items.Add(5);
      this.vGridControl_CalibrationData.Rows.Add(aRow);

      aRow = new EditorRow("Speed_10_ml_min");
      aRow.Properties.Caption = "滴定馬達速度為 10 時的流率(mL/min)";
      aRow.Name = "Speed_10_ml_min";
      repositoryItemComboBox = new RepositoryItemComboBox();
      repositoryItemComboBox.Items.Add(10);
      this.vGridControl_CalibrationData.Rows.Add(aRow);

      aRow = new EditorRow("Speed_25_ml_min");
      aRow.Properties.Caption = "滴定馬達速度為 25 時的流率(mL/min)";
      aRow.Name = "Speed_25_ml_min";
      repositoryItemComboBox = new RepositoryItemComboBox();
      repositoryItemComboBox.Items.Add(25);
      this.vGridControl_CalibrationData.Rows.Add(aRow);

      aRow = new EditorRow("Speed_50_ml_min");
      aRow.Properties.Caption = "滴定馬達速度為 50 時的流率(mL/min)";
      aRow.Name = "Speed_50_ml_min";
      repositoryItemComboBox = new RepositoryItemComboBox();
      repositoryItemComboBox.Items.Add(50);
      this.vGridControl_CalibrationData.Rows.Add(aRow);

      aRow = new EditorRow("Speed_100_ml_min");
      aRow.Properties.Caption = "滴定馬達速度為 100 時的流率(mL/min)";
      aRow.Name = "Speed_100_ml_min";
      repositoryItemComboBox = new RepositoryItemComboBox();
      repositoryItemComboBox.Items.Add(100);
      this.vGridControl_CalibrationData.Rows.Add(aRow);



      aRow = new EditorRow("TitrationSetting");
      aRow.Properties.Caption = "";
      this.vGridControl_CalibrationData.Rows.Add(aRow);
      aRow = new EditorRow("TitrationSetting");
      aRow.Properties.Caption = "滴定設定";
      this.vGridControl_CalibrationData.Rows.Add(aRow);

      aRow = new EditorRow("BeginMoterSpeed");
      aRow.Properties.Caption = "滴定馬達的起始速度(0.001 - 100)";
      aRow.Name = "BeginMoterSpeed";
      repositoryItemComboBox = new RepositoryItemComboBox();
      repositoryItemComboBox.Items.Add(1);
      repositoryItemComboBox.Items.Add(5);
      repositoryItemComboBox.Items.Add(10);
      repositoryItemComboBox.Items.Add(25);
      repositoryItemComboBox.Items.Add(50);
      repositoryItemComboBox.Items.Add(100);
      aRow.Properties.RowEdit = repositoryItemComboBox;
      this.vGridControl_CalibrationData.Rows.Add(aRow);
      // Saved after all six items are added, so validation accepts exactly 1, 5, 10, 25, 50 and
      // 100.
      this.repositoryItemComboBox_BeginMoterSpeed = repositoryItemComboBox;


      // This row is edited through MoterSpeedList_Form, opened by the editor mouse-down hook
      // attached in ShownEditor.
      aRow = new EditorRow("MoterSpeedListSetting");
      aRow.Properties.Caption = "動態滴定速度表";
      aRow.Name = "MoterSpeedListSetting";
      this.vGridControl_CalibrationData.Rows.Add(aRow);


      aRow = new EditorRow("TitrationSetting");
      aRow.Properties.Caption = "當量點判定";
      this.vGridControl_CalibrationData.Rows.Add(aRow);

      aRow = new EditorRow("PH_EndPoint");
      aRow.Properties.Caption = "當量點判定PH值";
      this.vGridControl_CalibrationData.Rows.Add(aRow);


      aRow = new EditorRow("PH_toStop");
      aRow.Properties.Caption = "停止滴定的PH值";
      this.vGridControl_CalibrationData.Rows.Add(aRow);


      aRow = new EditorRow("AutoEndPointDetermination");
      aRow.Properties.Caption = "以PH及體積靈敏度自動判斷當量點";
      this.vGridControl_CalibrationData.Rows.Add(aRow);

      aRow = new EditorRow("Sensitivity_Amplitude_Der2");
      aRow.Properties.Caption = "滴定當量點判定的PH靈敏度";
      aRow.Name = "Sensitivity_Amplitude_Der2";
      repositoryItemComboBox = new RepositoryItemComboBox();
      repositoryItemComboBox.Items.Add(10);
      repositoryItemComboBox.Items.Add(50);
      repositoryItemComboBox.Items.Add(100);
      this.vGridControl_CalibrationData.Rows.Add(aRow);

      aRow = new EditorRow("Sensitivity_TitrationVolume");
      aRow.Properties.Caption = "滴定當量點判定的體積靈敏度(mL)";
      aRow.Name = "Sensitivity_TitrationVolume";
      repositoryItemComboBox = new RepositoryItemComboBox();
      repositoryItemComboBox.Items.Add(0.1F);
      repositoryItemComboBox.Items.Add(0.2F);
      repositoryItemComboBox.Items.Add(0.3F);
      repositoryItemComboBox.Items.Add(0.4F);
      repositoryItemComboBox.Items.Add(0.5F);
      repositoryItemComboBox.Items.Add(0.6F);
      repositoryItemComboBox.Items.Add(0.7F);
      repositoryItemComboBox.Items.Add(0.8F);
      repositoryItemComboBox.Items.Add(0.9F);
      repositoryItemComboBox.Items.Add(1F);
      repositoryItemComboBox.Items.Add(2F);
      this.vGridControl_CalibrationData.Rows.Add(aRow);


      this.update_button_ActionForFocusedCell_Text_Delegate = new Update_button_ActionForFocusedCell_Text_Delegate(Update_button_ActionForFocusedCell_Text);
    }

    private void vGridControl_CalibrationData_ValidatingEditor(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
    {
      // Checks by the focused row's Name; rows not named below pass unchecked, and a failed check
      // sets Valid false with ErrorText as the message.
      if (this.vGridControl_CalibrationData.FocusedRow.Name == "BeginMoterSpeed")
      {
        if (!this.repositoryItemComboBox_BeginMoterSpeed.Items.Contains(e.Value))
        {
          e.ErrorText = "須選用選單中的滴定馬達的速度值";
          e.Valid = false; return;
        }
      }
      else if (this.vGridControl_CalibrationData.FocusedRow.Name == "Sensitivity_Amplitude_Der2")
      {
        // Inclusive bounds: 9 or 301 is rejected, while 10 and 300 pass.
        if (Convert.ToDouble(e.Value) < 10 || Convert.ToDouble(e.Value) > 300)
        {
          e.ErrorText = "滴定當量點判定的PH靈敏度 >= 10 及 <= 300";
          e.Valid = false; return;
        }
      }
      else if (this.vGridControl_CalibrationData.FocusedRow.Name == "Sensitivity_TitrationVolume")
      {
        if (Convert.ToDouble(e.Value) < 0.1F || Convert.ToDouble(e.Value) > 2)
        {
          e.ErrorText = "滴定當量點判定的體積靈敏度(mL) >= 0.1 及 <= 2.0";
          e.Valid = false; return;
        }
      }
      else if (
                this.vGridControl_CalibrationData.FocusedRow.Name == "PHAcidic_Votage" ||
                this.vGridControl_CalibrationData.FocusedRow.Name == "PHNeutral_Votage" ||
                this.vGridControl_CalibrationData.FocusedRow.Name == "PHBasic_Votage"
              )
      {
        // Millivolts, inclusive bounds: 5000 passes and 5000.1 fails.
        if (Convert.ToDouble(e.Value) < -5000 || Convert.ToDouble(e.Value) > 5000)
        {
          e.ErrorText = "電極電壓值須 >= -5000mV 及 <= 5000mV";
          e.Valid = false;
        }
      }
    }

    /// <summary>
    /// Runs on the UI thread when it is reached through BeginInvoke from a worker thread.
    /// </summary>
    public void Update_button_ActionForFocusedCell_Text(string newText)
    {
      this.button_ActionForFocusedCell.Text = newText;
    }

    /// <summary>
    /// Runs on a worker thread. About every half second it reads channel i of the device into list
    /// entry i, in the voltage field picked by the row focused when it started. It loops until the
    /// event is reset.
    /// </summary>
    private void ContinousMeasureElectrode()
    {
      // Base time for the half-second pacing; the loop keeps testing the clock and the event
      // between readings.
      DateTime lastTime = DateTime.Now;
      this.button_ActionForFocusedCell.ForeColor = System.Drawing.Color.Red;
      // WaitOne with a zero timeout only tests the event and does not block, so the loop continues
      // while the event stays signalled.
      while (this.isNotAskedToStop_continousMeasureElectrode.WaitOne(0, true))
      {
        if ((DateTime.Now - lastTime).TotalSeconds > 0.5)
        {
          lastTime = DateTime.Now;
          // The device is looked up again on each pass, from mainForm's list at this group's
          // index.
          MP401 aDevice = (MP401) (mainForm.deviceList[used_Device.IndexInList]);
          string newText = "標準緩衝液 pH電極測得電壓為: ";
          for (int i = 0; i < this.calibrationDataList.Count; i++)
          {
            // Reading i goes into list entry i, so every entry needs a matching device input.
            float milliVoltValue = aDevice.GetAD(i);
            if (this.focusedRowName == "PHAcidic_Votage")
              this.calibrationDataList[i].pHAcidic_Votage = milliVoltValue;
            else if (this.focusedRowName == "PHNeutral_Votage")
              this.calibrationDataList[i].pHNeutral_Votage = milliVoltValue;
            else if (this.focusedRowName == "PHBasic_Votage")
              this.calibrationDataList[i].pHBasic_Votage = milliVoltValue;

            // Pads the text toward integer digits plus 3 characters, after the decimal point that a
            // whole number lacks, e.g. 12.5 becomes "12.50", -12.5 "-12.50" and 12 "12.00".
            milliVoltValue = (float) Math.Round(milliVoltValue, 3);
            string digital_string = milliVoltValue.ToString();
            if (digital_string.IndexOf('.') < 0) digital_string += ".";
            // The integer part, whose digit count with any minus sign sets the target length.
            int digital_length_expect = (int) milliVoltValue;
            while ((digital_string.Length < (digital_length_expect.ToString().Length + 3))) digital_string += "0";

            newText += digital_string + " mV,   ";
          }
          // STOP marks that the next click on the button stops this run.
          newText += " STOP";
          if (this.focusedRowName == "PHAcidic_Votage")
            newText = "酸性 " + newText;
          else if (this.focusedRowName == "PHNeutral_Votage")
            newText = "中性 " + newText;
          else if (this.focusedRowName == "PHBasic_Votage")
            newText = "鹼性 " + newText;
          // BeginInvoke queues the text update on the UI thread and returns without waiting for
          // it.
          this.BeginInvoke(this.update_button_ActionForFocusedCell_Text_Delegate, new object[]{newText});
        }
      }

      // Re-signal so a later run's loop can start, then clear the reference so the button and
      // focus handling see the run as over.
      this.isNotAskedToStop_continousMeasureElectrode.Set();
      this.continousMeasureElectrode = null;
    }



    private void ContinousMeasureFlowRate()
    {
      // -1 means the timing loop has not run; if stop is signalled before that loop starts, the
      // value stays -1 and no volumes are asked for.
      this.timeElapsed_ContinousMeasureFlowRate = -1.0F;
      // Stays 0 when the focused row Name matches none of the six speed rows.
      float setSpeed = 0.0F;
      if (this.focusedRowName == "Speed_1_ml_min")
        setSpeed = 1;
      else if (this.focusedRowName == "Speed_5_ml_min")
        setSpeed = 5;
      else if (this.focusedRowName == "Speed_10_ml_min")
        setSpeed = 10;
      else if (this.focusedRowName == "Speed_25_ml_min")
        setSpeed = 25;
      else if (this.focusedRowName == "Speed_50_ml_min")
        setSpeed = 50;
      else if (this.focusedRowName == "Speed_100_ml_min")
        setSpeed = 100;

      // Both message boxes are shown on this worker thread, so the motor does not start until the
      // user answers them.
      string message = "正要請進行 滴定馬達速度為" + setSpeed.ToString() + "%   時的流量量測, 請準備好量筒以開始接收";
      System.Windows.Forms.MessageBox.Show(message);

      MP401 aDevice = (MP401)(mainForm.deviceList[used_Device.IndexInList]);
      // Yes sets digital output Ch1 low and writes the port, then waits about five seconds with a
      // progress form; No goes straight to starting the motor.
      if (System.Windows.Forms.MessageBox.Show("要下降滴定及攪拌器:", "請確認", MessageBoxButtons.YesNo) == DialogResult.Yes)
      {
        // Only the state array changes here; MP401_DO then sends the port value built from the
        // whole array.
        aDevice.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch1] = (int)DeviceConstant.DioDevice_DOUT_State.LOW;
        MP401.MP401_DO(aDevice.hDevice, aDevice.GetDoutState_Port(aDevice.dOutStates));
        ProgressingForm aProgressingForm = new ProgressingForm();
        aProgressingForm.Show();
        aProgressingForm.totalCount = 5;
        aProgressingForm.Text = "請確認電極位置";
        aProgressingForm.UpdateProgressingControls(0);
        DateTime lastTime = DateTime.Now;
        // Updates about once a second: at 3.2 s the progress shows 3, and once more than 5 s have
        // passed the form is disposed.
        while (true)
        {
          TimeSpan timeElapsed = DateTime.Now - lastTime;
          if ((float)timeElapsed.TotalSeconds > 5)
          {
            aProgressingForm.Dispose();
            break;
          }
          aProgressingForm.Text = "請確認電極位置";
          aProgressingForm.UpdateProgressingControls((int)(timeElapsed.TotalSeconds));
          System.Threading.Thread.Sleep(1000);
        }
      }
      // Ch0 high, then DA output 0 set to setSpeed, starts the motor; the timing below begins only
      // after this.
      aDevice.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch0] = (int)DeviceConstant.DioDevice_DOUT_State.HIGH;
      MP401.MP401_DO(aDevice.hDevice, aDevice.GetDoutState_Port(aDevice.dOutStates));
      MP401.DA_Volt(aDevice,aDevice.hDevice, 0, setSpeed);


      DateTime lastTime2 = DateTime.Now;
      this.button_ActionForFocusedCell.ForeColor = System.Drawing.Color.Red;
      // Tests the stop event once per loop, and the loop sleeps one second, so a stop takes effect
      // within about a second.
      while (!this.isAskedToStop_continousMeasureFlowRate.WaitOne(0, true))
      {
        TimeSpan timeElapsed = DateTime.Now - lastTime2;
        this.timeElapsed_ContinousMeasureFlowRate = (float)timeElapsed.TotalMinutes;

        // Split for display: 2.25 min gives 2 and "25", and 0.5 min gives 0 and "5", padded to
        // "50", so the text reads 2.25 and 0.50.
        int digital_part = (int)this.timeElapsed_ContinousMeasureFlowRate;
        float decimal_part = this.timeElapsed_ContinousMeasureFlowRate - digital_part;
        decimal_part = (float)Math.Round(decimal_part, 2);
        string decimal_string = decimal_part.ToString();

        // A fraction that rounds to a whole number prints as "", padded to "00"; any other drops
        // its leading "0." through Remove(0, 2).
        if (decimal_string == "0" || decimal_string == "1")
          decimal_string = "";
        else
          decimal_string = decimal_string.Remove(0, 2);
        while (decimal_string.Length < 2)
          decimal_string = decimal_string + "0";

        string digital_string = digital_part.ToString();
        string newText = "正在進行 滴定馬達速度為" + setSpeed.ToString() + "%  時的流量量測 ( 已經過 " + digital_string + "." + decimal_string + " 分鐘 ), STOP";
        this.BeginInvoke(this.update_button_ActionForFocusedCell_Text_Delegate, new object[] { newText });


        System.Threading.Thread.Sleep(1000);
      }
      // Final minutes recomputed at stop, so they include the last partial second; skipped when
      // the loop never ran and the value is still -1.
      if (this.timeElapsed_ContinousMeasureFlowRate >= 0)
        this.timeElapsed_ContinousMeasureFlowRate = (float)(DateTime.Now - lastTime2).TotalMinutes;
      // Undoes the start in reverse: DA output to 0, then Ch0 low and Ch1 high, sent in one port
      // write.
      MP401.DA_Volt(aDevice, aDevice.hDevice, 0, 0.0F);
      aDevice.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch0] = (int)DeviceConstant.DioDevice_DOUT_State.LOW;
      aDevice.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch1] = (int)DeviceConstant.DioDevice_DOUT_State.HIGH;
      MP401.MP401_DO(aDevice.hDevice, aDevice.GetDoutState_Port(aDevice.dOutStates));


      // Re-arms the event for the next run before the reference is cleared.
      this.isAskedToStop_continousMeasureFlowRate.Reset();
      this.continousMeasureFlowRate = null;
    }


    private void button_ActionForFocusedCell_Click(object sender, System.EventArgs e)
    {
      // With a run active the button stops it; with none, it starts one for the focused row.
      if (this.continousMeasureElectrode != null)
      {
        // Ends the electrode loop at its next test without waiting, so the thread reference
        // becomes null a moment later, when the thread exits.
        this.isNotAskedToStop_continousMeasureElectrode.Reset();
        this.button_ActionForFocusedCell.ForeColor = System.Drawing.Color.Black;
        if (this.focusedRowName == "PHAcidic_Votage")
          this.button_ActionForFocusedCell.Text = "量測 酸性 標準緩衝液的 PH電極輸出電壓";
        else if (this.focusedRowName == "PHNeutral_Votage")
          this.button_ActionForFocusedCell.Text = "量測 中性 標準緩衝液的 PH電極輸出電壓";
        else if (this.focusedRowName == "PHBasic_Votage")
          this.button_ActionForFocusedCell.Text = "量測 鹼性 標準緩衝液的 PH電極輸出電壓";

        // Unbinding and rebinding makes the grid show the voltages the thread wrote into the list.
        this.vGridControl_CalibrationData.DataSource = null;
        this.vGridControl_CalibrationData.Refresh();
        this.vGridControl_CalibrationData.DataSource = this.calibrationDataList;
      }
      else if (this.continousMeasureFlowRate != null)
      {
        // The thread is waited for: it stops the motor within about a second, and the minutes used
        // below are those the motor ran.
        Thread flowRun = this.continousMeasureFlowRate;
        // A local copy is joined because the thread sets continousMeasureFlowRate to null as it
        // exits.
        this.isAskedToStop_continousMeasureFlowRate.Set();
        flowRun.Join();

        this.button_ActionForFocusedCell.ForeColor = System.Drawing.Color.Black;
        // Speed label used only in the titles of the volume prompts.
        string message = "";
        if (this.focusedRowName == "Speed_1_ml_min")
          message = "馬達速度為 1%";
        else if (this.focusedRowName == "Speed_5_ml_min")
          message = "馬達速度為 5%";
        else if (this.focusedRowName == "Speed_10_ml_min")
          message = "馬達速度為 10%";
        else if (this.focusedRowName == "Speed_25_ml_min")
          message = "馬達速度為 25%";
        else if (this.focusedRowName == "Speed_50_ml_min")
          message = "馬達速度為 50%";
        else if (this.focusedRowName == "Speed_100_ml_min")
          message = "馬達速度為 100%";

        // Asks for one measured volume per channel, none when the run was stopped before its motor
        // ran. Cancel leaves that channel's rate unchanged.
        // The rate is volume / minutes, e.g. 3 mL over 1.5 min gives 2 mL/min.
        for (int i = 0; i < this.calibrationDataList.Count && this.timeElapsed_ContinousMeasureFlowRate > 0; i++)
        {
          SingleEditForm aSingleEditForm = new SingleEditForm();
          aSingleEditForm.Text = "請輸入第 " + (i + 1) + " 通道所量測得的得的體積(" + message + ", 累計時間為 " + (float)Math.Round(this.timeElapsed_ContinousMeasureFlowRate, 2) + "分鐘 )";
          aSingleEditForm.label1.Text = "體積(mL)";
          aSingleEditForm.textBox1.Text = "-1";
          if (aSingleEditForm.ShowDialog() == DialogResult.OK)
          {
            float volume_ml = (float)Convert.ToDouble(aSingleEditForm.textBox1.Text);
            if (this.focusedRowName == "Speed_1_ml_min")
              this.calibrationDataList[i].speed_1_ml_min = volume_ml / this.timeElapsed_ContinousMeasureFlowRate;
            else if (this.focusedRowName == "Speed_5_ml_min")
              this.calibrationDataList[i].speed_5_ml_min = volume_ml / this.timeElapsed_ContinousMeasureFlowRate;
            else if (this.focusedRowName == "Speed_10_ml_min")
              this.calibrationDataList[i].speed_10_ml_min = volume_ml / this.timeElapsed_ContinousMeasureFlowRate;
            else if (this.focusedRowName == "Speed_25_ml_min")
              this.calibrationDataList[i].speed_25_ml_min = volume_ml / this.timeElapsed_ContinousMeasureFlowRate;
            else if (this.focusedRowName == "Speed_50_ml_min")
              this.calibrationDataList[i].speed_50_ml_min = volume_ml / this.timeElapsed_ContinousMeasureFlowRate;
            else if (this.focusedRowName == "Speed_100_ml_min")
              this.calibrationDataList[i].speed_100_ml_min = volume_ml / this.timeElapsed_ContinousMeasureFlowRate;
          }
        }
        // Rebinding makes the grid show the new rates.
        this.vGridControl_CalibrationData.DataSource = null;
        this.vGridControl_CalibrationData.Refresh();
        this.vGridControl_CalibrationData.DataSource = this.calibrationDataList;
      }
      else
      {
        // The button is enabled only for names containing Votage or Speed, and every voltage row
        // name starts with PH, so voltage rows start the electrode run here.
        if (focusedRowName.IndexOf("PH") >= 0)
        {
          this.continousMeasureElectrode = new Thread(new ThreadStart(ContinousMeasureElectrode));
          this.continousMeasureElectrode.Start();
        }
        else if (focusedRowName.IndexOf("Speed") >= 0)
        {
          this.continousMeasureFlowRate = new Thread(new ThreadStart(ContinousMeasureFlowRate));
          this.continousMeasureFlowRate.Start();
        }
      }
    }

    /// <summary>
    /// Refreshes the title, focusedRecord, focusedRowName and the action button's text and enabled
    /// state. It runs on row focus changes and whenever an editor is shown, but not while a
    /// measurement runs: that keeps the row it was started on, and its stop button.
    /// </summary>
    private void UpdateFocusedRowName()
    {
      // Returns at once while a run is active, so the thread keeps the row name it started with
      // and the button keeps its stop text.
      if (this.continousMeasureElectrode != null || this.continousMeasureFlowRate != null) return;
      this.used_Device = (Used_Device)calibrationDataList.Get_ParentObject("Used_Device");
      this.Text = "流量及PH值校正數據" + "  (第 " + this.used_Device.IndexInList_1_Based.ToString() + " 組)";

      // Updated before the null check, so it follows the grid even when no row has focus.
      this.focusedRecord = this.vGridControl_CalibrationData.FocusedRecord;
      if (this.vGridControl_CalibrationData.FocusedRow == null)
      {
        this.focusedRowName = "";
        this.button_ActionForFocusedCell.Text = "";
        this.button_ActionForFocusedCell.Enabled = false;
        return;
      }
      else
      {
        this.focusedRowName = this.vGridControl_CalibrationData.FocusedRow.Name;
        // Substring tests: any name containing Votage or Speed enables the button, and every other
        // row disables it.
        if (this.focusedRowName.IndexOf("Votage") >= 0)
        {
          this.button_ActionForFocusedCell.Enabled = true;
          if (this.focusedRowName == "PHAcidic_Votage")
            this.button_ActionForFocusedCell.Text = "量測 酸性 標準緩衝液的 PH電極輸出電壓";
          else if (this.focusedRowName == "PHNeutral_Votage")
            this.button_ActionForFocusedCell.Text = "量測 中性 標準緩衝液的量測 PH電極輸出電壓";
          else if (this.focusedRowName == "PHBasic_Votage")
            this.button_ActionForFocusedCell.Text = "量測 鹼性 標準緩衝液的量測 PH電極輸出電壓";
        }
        else if (this.focusedRowName.IndexOf("Speed") >= 0)
        {
          this.button_ActionForFocusedCell.Enabled = true;
          if (this.focusedRowName == "Speed_1_ml_min")
            this.button_ActionForFocusedCell.Text = "進行 滴定馬達速度為 1% 時的 流量量測";
          else if (this.focusedRowName == "Speed_5_ml_min")
            this.button_ActionForFocusedCell.Text = "進行 滴定馬達速度為 5% 時的 流量量測";
          else if (this.focusedRowName == "Speed_10_ml_min")
            this.button_ActionForFocusedCell.Text = "進行 滴定馬達速度為 10% 時的 流量量測";
          else if (this.focusedRowName == "Speed_25_ml_min")
            this.button_ActionForFocusedCell.Text = "進行 滴定馬達速度為 25% 時的 流量量測";
          else if (this.focusedRowName == "Speed_50_ml_min")
            this.button_ActionForFocusedCell.Text = "進行 滴定馬達速度為 50% 時的 流量量測";
          else if (this.focusedRowName == "Speed_100_ml_min")
            this.button_ActionForFocusedCell.Text = "進行 滴定馬達速度為 100% 時的 流量量測";
        }
        else
        {
          this.button_ActionForFocusedCell.Text = "";
          this.button_ActionForFocusedCell.Enabled = false;
        }
      }
      // Rows[focusedRowName] finds the row by its Name, and that row's caption is appended to the
      // title.
      if (this.focusedRowName != "")
        this.Text = this.Text + ", 欄位=" + (this.vGridControl_CalibrationData.Rows[this.focusedRowName].Properties.Caption) + ")";
    }

    /// <summary>
    /// Empty; focus tracking is done in FocusedRowChanged and ShownEditor.
    /// </summary>
    private void vGridControl_CalibrationData_FocusedRecordChanged(object sender, DevExpress.XtraVerticalGrid.Events.IndexChangedEventArgs e)
    {

    }

    private void vGridControl_CalibrationData_FocusedRowChanged(object sender, DevExpress.XtraVerticalGrid.Events.FocusedRowChangedEventArgs e)
    {
      UpdateFocusedRowName();
    }

    private void CalibrationDataForm_Closed(object sender, System.EventArgs e)
    {
      // Signals both threads to stop without waiting; each loop ends at its next test, and the
      // flow thread then turns the motor off.
      this.isNotAskedToStop_continousMeasureElectrode.Reset();
      this.isAskedToStop_continousMeasureFlowRate.Set();
    }



    /// <summary>
    /// Empty; the speed-list dialog is opened from the active editor's own MouseDown instead.
    /// </summary>
    private void vGridControl_CalibrationData_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {

    }


    /// <summary>
    /// The mouse-down hook is attached when an editor is shown on the speed list row, once: the grid
    /// may show the same editor again.
    /// </summary>
    private void vGridControl_CalibrationData_ShownEditor(object sender, EventArgs e)
    {
      UpdateFocusedRowName();
      if (this.vGridControl_CalibrationData.FocusedRow.Name == "MoterSpeedListSetting")
      {
        // ActiveEditor is the editor that was just shown for the speed list row.
        DevExpress.XtraEditors.BaseEdit editor = this.vGridControl_CalibrationData.ActiveEditor;
        editor.MouseDown -= new MouseEventHandler(editor_MouseDown);
        editor.MouseDown += new MouseEventHandler(editor_MouseDown);        
      }
    }

    private void editor_MouseDown(object sender, MouseEventArgs e)
    {
      // Re-checks the focused row, so a click opens the dialog only while the speed list row has
      // focus.
      if (this.vGridControl_CalibrationData.FocusedRow.Name == "MoterSpeedListSetting")
      {
        // The dialog gets the moterSpeedList of the focused record, that is of the focused
        // channel's entry.
        MoterSpeedList_Form aForm = 
          new MoterSpeedList_Form(calibrationDataList[vGridControl_CalibrationData.FocusedRecord].moterSpeedList);

        // Modal; it is disposed as soon as it closes.
        aForm.ShowDialog();
        aForm.Dispose();
        aForm = null;
      }
    }


    private void button_OK_Click(object sender, System.EventArgs e)
    {
      // Returns without setting DialogResult, so the dialog stays open and nothing is copied to
      // the device.
      if (!this.calibrationDataList.IsCalibrationConstantsReasonable())
        return;
        
      // Copies the edits back into the device's list before InitialCalibrationConstants runs on
      // that list; setting DialogResult then closes the dialog.
      this.used_Device.calibrationDataList.CopyFrom(calibrationDataList);
      this.used_Device.calibrationDataList.InitialCalibrationConstants();
      this.DialogResult = DialogResult.OK;
    }

    private void button_Cancel_Click(object sender, System.EventArgs e)
    {
      // Closes the dialog without copying anything back to the device's list.
      this.DialogResult = DialogResult.Cancel;
    }
  }
}
