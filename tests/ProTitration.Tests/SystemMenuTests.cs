/*
 * Drives MainForm's 系統 menu and the device, advanced and calibration dialogs, then checks the
 * board's output word, the status bar and the saved device file. Modal dialogs are handled by
 * OnShown and Answer, which poll Application.OpenForms from WinForms timers, so they must be set
 * up before the click that opens the dialog. WaitFor pumps messages while background measurements
 * run. ClickCell, Post and Focus drive grid editors through protected key and mouse handlers
 * called by reflection. The last tests work on CalibrationData and Device objects with no window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Rows;
using Xunit;

namespace ProTitration.Tests
{
	/// <summary>The main window's 系統 menu, clicked in MainForm's menu; dialogs are answered as a user would.</summary>
	public class SystemMenuTests
	{
		/// <summary>
		/// Instance members of any visibility, for reaching the forms' private fields and protected
		/// handlers.
		/// </summary>
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

		static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, Any).GetValue(o);
		static string Status(MainForm mainForm) => Get<BarItem>(mainForm, "barStaticItem_Status").Caption;
		/// <summary>
		/// The output word built from the first board's current output slots.
		/// </summary>
		static int Word(MainForm mainForm) => mainForm.deviceList[0].GetDoutState_Port(mainForm.deviceList[0].dOutStates);
		/// <summary>
		/// Calls Control's protected OnKeyDown as if the key had been pressed.
		/// </summary>
		static void Key(Control control, Keys key) => typeof(Control).GetMethod("OnKeyDown", Any).Invoke(control, new object[] { new KeyEventArgs(key) });

		static void WaitFor(Func<bool> done)
		{
			// Pumps messages every 20 ms so timers, posted work and dialogs can progress, and
			// fails after 30 seconds instead of hanging; done is asked only after at least one
			// pump.
			DateTime start = DateTime.Now;
			do
			{
				Assert.True((DateTime.Now - start).TotalSeconds < 30, "timed out");
				Application.DoEvents();
				Thread.Sleep(20);
			} while (!done());
		}

		/// <summary>Runs act on the form of type T once it shows (a modal dialog answered from a timer).</summary>
		static void OnShown<T>(Action<T> act) where T : Form
		{
			// The timer is disposed before act runs, because act may open modal dialogs whose
			// message loops would otherwise fire this tick again.
			var timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				T form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible);
				if (form == null) return;
				timer.Dispose();
				act(form);
			};
			timer.Start();
		}

		/// <summary>Answers the next dialogs in order (worker threads' message boxes too): the newest open form gets text in
		/// its text box, if text is given, and its button captioned buttons[i] pressed, on the form's own thread.</summary>
		static void Answer(string text, params string[] buttons)
		{
			var answered = new HashSet<Form>(Application.OpenForms.Cast<Form>());   // dialogs open already are not the next ones
			int i = 0;
			var timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				FormCollection forms = Application.OpenForms;
				// The newest open form is taken as the dialog to answer.
				Form form = forms.Count > 0 ? forms[forms.Count - 1] : null;
				Button button = form?.Controls.OfType<Button>().FirstOrDefault(b => b.Text == buttons[i]);
				// A form already in answered is skipped, so each dialog gets one button and
				// dialogs that were open before the call are left alone.
				if (button == null || !answered.Add(form)) return;
				// The timer stops once the last button has been queued.
				if (++i == buttons.Length) timer.Dispose();
				// Every TextBox of the form is filled before the button is clicked, so a volume
				// prompt gets its value.
				form.BeginInvoke((Action)(() =>
				{
					if (text != null) foreach (TextBox box in form.Controls.OfType<TextBox>()) box.Text = text;
					button.PerformClick();
				}));
			};
			timer.Start();
		}

		/// <summary>A mouse click on a grid cell: focuses it and opens its editor (or the dialog the cell opens).</summary>
		static void ClickCell(GridView view, string field, int row)
		{
			Control grid = view.GridControl;
			// Scans down the grid's middle for the first pixel row of the wanted row, then along
			// that line for the column; First throws if the cell is not on screen.
			int y = Enumerable.Range(0, grid.Height).First(v => view.CalcHitInfo(new Point(grid.Width / 2, v)).RowHandle == row);
			int x = Enumerable.Range(0, grid.Width).First(v => view.CalcHitInfo(new Point(v, y)).Column?.FieldName == field);
			// OnMouseDown is protected, so it is called through reflection with a single left
			// click.
			typeof(GridView).GetMethod("OnMouseDown", Any).Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}

		/// <summary>Types text into the open cell editor and posts it; a refused value is dropped with Escape (false).</summary>
		static bool Post(GridView view, string text)
		{
			BaseEdit editor = view.ActiveEditor;
			// The text goes into the editor's inner control; ValidateEditor then runs the grid's
			// validation and posts the value.
			editor.Controls[0].Text = text;
			if (view.ValidateEditor()) return true;
			// A refused value leaves the editor open; Escape drops it, and the wait lets the
			// editor close before the next cell click.
			Key(editor, Keys.Escape);
			WaitFor(() => view.ActiveEditor == null);
			return false;
		}

		/// <summary>Moves the focus with the arrow keys to the cell of the row named rowName in column (record) record.</summary>
		static void Focus(VGridControl grid, string rowName, int record)
		{
			List<EditorRow> rows = grid.Rows.Cast<EditorRow>().ToList();
			// Arrow keys move the focus one row or one record at a time until the wanted cell is
			// reached.
			int target = rows.FindIndex(r => r.Name == rowName);
			while (rows.IndexOf(grid.FocusedRow) != target) Key(grid, rows.IndexOf(grid.FocusedRow) < target ? Keys.Down : Keys.Up);
			while (grid.FocusedRecord != record) Key(grid, grid.FocusedRecord < record ? Keys.Right : Keys.Left);
		}

		/// <summary>Opens the focused cell's editor, types text and presses Enter; a refused value is dropped with Escape (false).</summary>
		static bool Post(VGridControl grid, string text)
		{
			// Enter opens the editor and a second Enter inside it posts; an editor still open
			// afterwards means the value was refused.
			Key(grid, Keys.Enter);
			BaseEdit editor = grid.ActiveEditor;
			editor.Controls[0].Text = text;
			Key(editor, Keys.Enter);
			if (grid.ActiveEditor == null) return true;
			Key(editor, Keys.Escape);
			return false;
		}

		[Fact]
		public void ConfigureDevices_RefusesPositionZero_SetsDelayAndGains_OkSavesWhatTheNextStartReads()
		{
			using (var folder = new TestFolder())
			{
				var mainForm = new MainForm();
				Used_Device device = mainForm.used_DeviceList[0];
				OnShown<Configure_LocalInstrumentDevices>(form =>
				{
					GridView view = Get<GridView>(form, "gridView_DeviceList");
					// PCInterfacePos_1_Based counts from 1, so 0 is refused and the device keeps
					// 1.
					ClickCell(view, "PCInterfacePos_1_Based", 0);
					Assert.False(Post(view, "0"));
					Assert.Equal(1, device.PCInterfacePos_1_Based);
					ClickCell(view, "PCInterfacePos_1_Based", 0);
					Assert.True(Post(view, "2"));
					((ComboBox)Get<ComboBoxEdit>(form, "comboBoxEdit_SecondsDelayBeforeTitration").Controls[0]).SelectedIndex = 9;
					// Index 9 of the delay list gives a 9-second delay, stored at once in the
					// device list.
					Assert.Equal(9, mainForm.used_DeviceList.secondsDelayBeforeTitration);

					// Registered before the AdvanceSetting click below, which opens the advanced
					// dialog.
					OnShown<AD_DA_AdvanceSettingForm>(advance =>
					{
						ClickCell(advance.gridView_SamplingRateList, "FloatValue", 0);
						Assert.True(Post(advance.gridView_SamplingRateList, "8.0")); // allowed values typed as numbers
						ClickCell(advance.gridView_GainList, "FloatValue", 0);
						Assert.True(Post(advance.gridView_GainList, "2.0"));
						ClickCell(advance.gridView_GainList, "FloatValue", 1);
						// 3 is not one of the allowed gains and is refused, so the next edit picks
						// from the list instead.
						Assert.False(Post(advance.gridView_GainList, "3"));
						ClickCell(advance.gridView_GainList, "FloatValue", 1);
						((ComboBox)advance.gridView_GainList.ActiveEditor.Controls[0]).SelectedIndex = 2; // 64 from the list
						SimpleButton ok = Get<SimpleButton>(advance, "simpleButton_Ok");
						ok.Focus(); // the click on OK takes the focus from the still open editor
						ok.PerformClick();
					});
					ClickCell(view, "AdvanceSetting", 0);
					// The advanced dialog's OK has already stored both values on the device.
					Assert.Equal(64f, device.gainList[1].floatValue);
					Assert.Equal(8f, device.samplingRateList[0].floatValue);
					Get<SimpleButton>(form, "simpleButton_Ok").PerformClick();
				});
				Ui.ClickMenu(mainForm, "系統", "現有儀器連接組態");
				// UnLoadDevice releases the board so the next MainForm can find it; the saved file
				// must hold the delay, position and gain.
				mainForm.UnLoadDevice();

				Assert.True(File.Exists(Path.Combine(folder.Path, "LocalInstrumentDevices.bin")));
				var next = new MainForm();
				Assert.Equal(9, next.used_DeviceList.secondsDelayBeforeTitration);
				Assert.Equal(2, next.used_DeviceList[0].PCInterfacePos_1_Based);
				Assert.Equal(64f, next.used_DeviceList[0].gainList[1].floatValue);
				next.UnLoadDevice();
			}
		}

		[Fact]
		public void CalibrationDialog_CalibratesFlowAndElectrode_OkKeepsTheValues()
		{
			using (new TestFolder())
			{
				var mainForm = new MainForm();
				// Cast to MP401 for its GetAD readings, which are compared with the measured
				// voltages.
				MP401 board = (MP401)mainForm.deviceList[0];
				CalibrationDataList kept = mainForm.used_DeviceList[0].calibrationDataList;
				float minutes = 0;
				OnShown<Configure_LocalInstrumentDevices>(form =>
				{
					OnShown<CalibrationDataForm>(dialog =>
					{
						VGridControl grid = Get<VGridControl>(dialog, "vGridControl_CalibrationData");
						Button action = Get<Button>(dialog, "button_ActionForFocusedCell");
						// Focusing the flow row of record 0 makes the flow calibration the action
						// button's job.
						Focus(grid, "Speed_25_ml_min", 0);
						Answer(null, "OK", "Yes");      // ready the cylinder; lower the titrator (a fresh sample)
						action.PerformClick();
						// Waits until the measurement has run at least 0.015 minutes; channel 1's
						// latest flow rate then reads 2.5.
						WaitFor(() => Get<float>(dialog, "timeElapsed_ContinousMeasureFlowRate") >= 0.015f);
						Assert.Equal(2.5f, kept[0].flowRate_Latest);
						// Each prompt's text box gets 0.05, and the calibrated speed is that
						// volume over the elapsed minutes, so 0.05 over 0.02 minutes would give
						// 2.5.
						Answer("0.05", "OK", "OK", "OK", "OK", "OK", "OK");
						action.PerformClick();          // stop; one measured volume per channel
						minutes = Get<float>(dialog, "timeElapsed_ContinousMeasureFlowRate");
						WaitFor(() => dialog.continousMeasureFlowRate == null);
						Assert.Equal(0.05f / minutes, dialog.calibrationDataList[5].speed_25_ml_min);

						// For the acidic electrode voltage, one click starts the measurement and a
						// second click, once the button reads STOP, stops it; each channel's
						// stored value must then equal the board's reading.
						Focus(grid, "PHAcidic_Votage", 0);
						action.PerformClick();
						WaitFor(() => action.Text.Contains("STOP"));
						action.PerformClick();
						WaitFor(() => dialog.continousMeasureElectrode == null);
						for (int i = 0; i < 6; i++) Assert.Equal(board.GetAD(i), dialog.calibrationDataList[i].pHAcidic_Votage, 2);
						Get<Button>(dialog, "button_OK").PerformClick();
					});
					ClickCell(Get<GridView>(form, "gridView_DeviceList"), "CalibrationData", 0);
					Get<SimpleButton>(form, "simpleButton_Ok").PerformClick();
				});
				Ui.ClickMenu(mainForm, "系統", "現有儀器連接組態");

				// After OK the output word is back to 1, the idle state, and the calibration kept
				// in the device list holds the measured speed.
				Assert.Equal(1, Word(mainForm));
				Assert.Equal(0.05f / minutes, kept[0].speed_25_ml_min);
				// The stored acidic voltage maps to 4.01 on the recalculated line.
				Assert.Equal(4.01, kept[0].GetPH(kept[0].pHAcidic_Votage), 3);
				mainForm.UnLoadDevice();
			}
		}

		[Fact]
		public void Purge_RunsMotor0AtFullSpeed_UntilClickedAgain_ThenAllIdle()
		{
			using (new TestFolder())
			{
				var mainForm = new MainForm();
				CalibrationData channel1 = mainForm.used_DeviceList[0].calibrationDataList[0];
				Answer(null, "No", "Yes");              // not lowered; stirred
				Ui.ClickMenu(mainForm, "系統", "快速運轉全部的滴定馬達");
				// Channel 1's latest flow rate reaching its calibrated 100 mL/min speed shows the
				// motor runs at full speed.
				WaitFor(() => channel1.flowRate_Latest == channel1.speed_100_ml_min);
				Assert.Equal(4, Word(mainForm));       // stirrer on, motor enabled (bit 0 low)

				// Clicking the stop item ends the purge; the word returns to 1, the flow rate to
				// −1 and the menu item to its start caption.
				Ui.ClickMenu(mainForm, "系統", "停止  快速運轉全部的滴定馬達");
				WaitFor(() => mainForm.purge == null);
				Assert.Equal(1, Word(mainForm));
				Assert.Equal(-1, channel1.flowRate_Latest);
				Assert.NotNull(Ui.MenuItem(mainForm, "系統", "快速運轉全部的滴定馬達"));
				mainForm.UnLoadDevice();
			}
		}

		[Fact]
		public void Flush_RinsesUntilClickedAgain_ThenAllIdle()
		{
			using (new TestFolder())
			{
				var mainForm = new MainForm();
				Answer(null, "No", "No");
				Ui.ClickMenu(mainForm, "系統", "沖洗電極");
				WaitFor(() => Word(mainForm) == 9);     // rinse (bit 3), motor off (bit 0 high)

				// Same stop pattern as the purge: the word returns to 1 and the start caption
				// comes back.
				Ui.ClickMenu(mainForm, "系統", "停止 沖洗電極");
				WaitFor(() => mainForm.flush == null);
				Assert.Equal(1, Word(mainForm));
				Assert.NotNull(Ui.MenuItem(mainForm, "系統", "沖洗電極"));
				mainForm.UnLoadDevice();
			}
		}

		[Fact]
		public void MeasurePH_ShowsEveryChannelsPH_InTheStatusBar_UntilClickedAgain()
		{
			using (new TestFolder())
			{
				var mainForm = new MainForm();
				mainForm.Show();
				Answer(null, "Yes", "No");             // lowered into a fresh sample (pH 2 at 0 mL); not stirred
				Ui.ClickMenu(mainForm, "系統", "測pH值");
				WaitFor(() => Status(mainForm).StartsWith("各pH電極測得的pH值"));
				// Each of the six channels reads pH 2.0000, written with four decimals, a comma
				// and three spaces.
				Assert.Equal("各pH電極測得的pH值: " + string.Concat(Enumerable.Repeat("2.0000,   ", 6)), Status(mainForm));

				Ui.ClickMenu(mainForm, "系統", "停止 測pH值");
				// Stopping clears both the measurement and the status caption.
				WaitFor(() => mainForm.continousMeasureElectrode == null && Status(mainForm) == "");
				Assert.NotNull(Ui.MenuItem(mainForm, "系統", "測pH值"));
				Assert.Equal(1, Word(mainForm));
				mainForm.UnLoadDevice();
				mainForm.Dispose();

				// The variable is set only for this constructor and cleared at once, so later
				// starts find the board again.
				Environment.SetEnvironmentVariable("MP401_BOARDS", "0");   // a start that finds no board
				var none = new MainForm();
				Environment.SetEnvironmentVariable("MP401_BOARDS", null);
				Answer(null, "OK");                     // " 無偵檢器 "
				Ui.ClickMenu(none, "系統", "測pH值");
				// With no board, the menu shows a message and starts no measurement.
				Assert.Null(none.continousMeasureElectrode);
				none.Dispose();
			}
		}

		[Fact]
		public void Validators_RefuseUnsupportedValues_StoreNone_AndCalibrationCancelDropsTheEdits()
		{
			using (new TestFolder())
			{
				var mainForm = new MainForm();
				Used_Device device = mainForm.used_DeviceList[0];
				OnShown<Configure_LocalInstrumentDevices>(form =>
				{
					GridView view = Get<GridView>(form, "gridView_DeviceList");
					ClickCell(view, "SubType", 0);
					// ch2_24bit is refused, leaving ch6_24bit; "x" and 21 are refused for the
					// position, leaving 1.
					Assert.False(Post(view, "ch2_24bit"));
					ClickCell(view, "PCInterfacePos_1_Based", 0);
					Assert.False(Post(view, "x"));
					ClickCell(view, "PCInterfacePos_1_Based", 0);
					Assert.False(Post(view, "21"));
					Assert.Equal("ch6_24bit", device.SubType);
					Assert.Equal(1, device.PCInterfacePos_1_Based);

					OnShown<CalibrationDataForm>(dialog =>
					{
						VGridControl grid = Get<VGridControl>(dialog, "vGridControl_CalibrationData");
						// Each value lies outside what its row accepts and must be refused on
						// record 1; 50 for BeginMoterSpeed is then taken into the dialog's list.
						foreach (var (row, value) in new[] { ("BeginMoterSpeed", "7"), ("Sensitivity_Amplitude_Der2", "5"),
							("Sensitivity_Amplitude_Der2", "301"), ("Sensitivity_TitrationVolume", "3"), ("PHBasic_Votage", "-5001") })
						{
							Focus(grid, row, 1);
							Assert.False(Post(grid, value), row + " " + value);
						}
						Focus(grid, "BeginMoterSpeed", 1);
						Assert.True(Post(grid, "50"));
						Assert.Equal(50f, dialog.calibrationDataList[1].beginMoterSpeed);
						// Cancel drops the dialog's edits, so the device keeps 25 and 80.
						Get<Button>(dialog, "button_Cancel").PerformClick();
					});
					ClickCell(view, "CalibrationData", 0);
					Get<SimpleButton>(form, "simpleButton_Ok").PerformClick();
				});
				Ui.ClickMenu(mainForm, "系統", "現有儀器連接組態");
				Assert.Equal(25f, device.calibrationDataList[1].beginMoterSpeed);
				Assert.Equal(80f, device.calibrationDataList[1].sensitivity_Amplitude_Der2);
				mainForm.UnLoadDevice();
			}
		}

		[Fact]
		public void CalibrationData_GetPH_FollowsTheBufferLines_AndReasonablenessRefusesBadSets()
		{
			var data = new CalibrationData(null);
			// The default lines map 1169 to pH 4.01, −14.6 to 7 and −1108 to 10, and 1964.66 falls
			// on the acidic line's extension at pH 2.
			Assert.Equal(4.01, data.GetPH(1169f), 3);
			Assert.Equal(7, data.GetPH(-14.6f), 3);
			Assert.Equal(10, data.GetPH(-1108f), 3);
			Assert.Equal(2, data.GetPH(1964.66f), 3);
			// Changing the acidic voltage alone leaves the line as it was.
			data.pHAcidic_Votage = 1964.66f;
			Assert.Equal(2, data.GetPH(1964.66f), 3);    // the line is kept until the constants are reset
			// InitialCalibrationConstants rebuilds the line from the stored voltages, so 1964.66
			// now maps to the acidic buffer's 4.01.
			data.InitialCalibrationConstants();
			Assert.Equal(4.01, data.GetPH(1964.66f), 3);
			Assert.True(data.IsCalibrationConstantsReasonable());

			Answer(null, "OK", "OK", "OK", "OK");      // one message box per refusal
			// Each bad value (neutral pH 3, basic voltage 0, 50 mL/min speed 2) is refused on its
			// own and put back before the next one.
			data.pHNeutral = 3;
			Assert.False(data.IsCalibrationConstantsReasonable());
			data.pHNeutral = 7;
			data.pHBasic_Votage = 0;
			Assert.False(data.IsCalibrationConstantsReasonable());
			data.pHBasic_Votage = -1108;
			data.speed_50_ml_min = 2;
			Assert.False(data.IsCalibrationConstantsReasonable());
			data.speed_50_ml_min = 5;
			var first = new MoterSpeed(data.moterSpeedList) { pH = 9 };  // titrating downwards: stop pH must lie below the end point
			data.moterSpeedList.Add(first);
			Assert.False(data.IsCalibrationConstantsReasonable());
			first.pH = 7;
			Assert.True(data.IsCalibrationConstantsReasonable());
		}

		[Fact]
		public void OutputWord_SetsBitI_ForEachSlotIEqualToOne()
		{
			var device = new Device(null);
			// The slots are reset before the edits below.
			device.ClearDOutStates_ProTitration_1(device.dOutStates);
			Assert.Equal(1, device.GetDoutState_Port(device.dOutStates));   // idle: motor off, nothing lowered
			device.dOutStates[0] = 0;
			device.dOutStates[1] = 1;
			device.dOutStates[3] = 1;
			device.dOutStates[15] = 1;
			// Slots 1, 3 and 15 set and slot 0 cleared give 2 + 8 + 32768 = 32778.
			Assert.Equal(2 + 8 + 32768, device.GetDoutState_Port(device.dOutStates));
		}
	}
}
