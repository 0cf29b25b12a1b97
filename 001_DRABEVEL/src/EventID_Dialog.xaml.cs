/*
 * Asks for an event identification ID and stores it, together with the matching event name, in
 * MainWindow's static Event_ID and Event_Name; skipping stores an empty ID and a null name.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DRABEVEL.Lib;

namespace DRABEVEL {
	/// <summary>
	/// EventID_Dialog.xaml の相互作用ロジック
	/// </summary>
	public partial class EventID_Dialog : Window {
		public EventID_Dialog() {
			this.InitializeComponent();

			MainWindow.ChargeDataBinding(this);
		}

		/// <summary>
		/// Adds the given text on a new line below the default info text.
		/// </summary>
		public EventID_Dialog(string date) : this() {
			txt_info.Text = txt_info.Text + Environment.NewLine + date;
		}

		private void InPut_EventId_TextChanged(object sender, TextChangedEventArgs e) {
			// Register is enabled only while some text has been entered; the 8-digit format is
			// checked on click.
			if (InPut_EventId.Text.Length > 0) {
				btnRegister.IsEnabled = true;
			}
			else {
				btnRegister.IsEnabled = false;
			}
		}

		private void btnSkip_Click(object sender, RoutedEventArgs e) {
			this.SetEventInfo("", null);

			Close();
		}

		private void btnRegister_Click(object sender, RoutedEventArgs e) {
			string eventId = this.InPut_EventId.Text;
			string eventName = null;

			// eventIdの文字列チェック(正規表現制限付きの数 8桁)
			if (!ShosabiFileUploadUtil.ValidateRegexEventId(eventId)) {
				new AlertDialog("ERROR", "イベント識別IDには8桁の数字を指定してください。", AlertDialog.typeButton.OK, ShowAlert: true).ShowDialog();
				return;
			}

			// A null name from the lookup means the ID is rejected. A failed lookup instead asks
			// the user, and OK keeps the ID with a null name.
			try {
				eventName = InternetHelper.ShosabiS3_GetEventName(eventId, false);
				if (eventName == null) {
					new AlertDialog("ERROR", "指定されたイベント識別IDが無効です。\r\n確認してください。", AlertDialog.typeButton.OK, ShowAlert: true).ShowDialog();
					return;
				}
			} catch (Exception) {
				var dlg = new AlertDialog("ERROR", "イベント識別IDの検証に失敗しました。\r\n指定されたイベント識別IDをこのまま利用しますか？", AlertDialog.typeButton.CANCEL_OK, ShowAlert: true);
				dlg.ShowDialog();
				if (!dlg.OkPressed) {
					return;
				}
			}

			// 入力されたEvent情報を設定します。
			this.SetEventInfo(eventId, eventName);

			Close();
		}

		/// <summary>
		/// 入力されたEvent情報を設定します。
		/// </summary>
		/// <param name="eventId">EventID</param>
		/// <param name="eventName">Event名</param>
		private void SetEventInfo(string eventId, string eventName) {
			MainWindow.Event_ID = eventId;
			MainWindow.Event_Name = eventName;
		}
	}
}
