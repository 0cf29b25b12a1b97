/*
 * Saves and loads toolbar toggle states for two screens as a pair of ToolBarStateXml objects, one
 * file per screen, in a folder given at construction. SaveLive, SavePlay1 and SavePlay2 each build
 * a fresh instance and copy the live, playback-1 or playback-2 toggles into it from up to six
 * WorkSpace views: colour, depth and 3D for each screen. They then write both files through Save.
 * Load reads both files back and exposes them through InfoXml_Screen1 and InfoXml_Screen2. Save
 * and Load log and swallow every exception, so a caller sees a failed Load only as null InfoXml
 * properties.
 */
using System;
namespace DRABEVEL
{
    /// <summary>
    /// 各ツールバーの状態を保存、取得して扱う
    /// ﾗｲﾌﾞ・再生1・再生2それぞれのツールバーの状態を保存、取得して扱う
    /// </summary>
    class ToolBarStateSave
    {
        #region インスタンス変数
        /// <summary>
        /// Becomes true only after both files deserialize; a later Load that fails leaves it
        /// unchanged while still nulling both objects.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// 設定ファイルが存在するフルパスのフォルダのみ
        /// 例 "C:\\Akira"
        /// </summary>
        private string path;

        
            /// <summary>
            /// Start as new default objects, so a Save before any Load, or a static save with a
            /// null WorkSpace view, writes default values for the missing groups.
            /// </summary>
            private ToolBarStateXml infoXml_screen1;
            private ToolBarStateXml infoXml_screen2;
        #endregion
        #region プロパティ
        /// <summary>
        /// 設定Xmlを読み込んだかのフラグ
        /// </summary>
         public bool IsLoaded { get { return isLoaded; } }
            /// <summary>
            /// Return null after a failed Load, so readers must check for null before use.
            /// </summary>
            public ToolBarStateXml InfoXml_Screen1 { get { return infoXml_screen1; } }
            public ToolBarStateXml InfoXml_Screen2 { get { return infoXml_screen2; } }
        #endregion
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="nameConfigFilePath">設定ファイルが存在するフォルダのパス</param>
        public ToolBarStateSave(string nameConfigFilePath)
        {
            // Stored as given; the file names are joined with a backslash, so a path that already
            // ends in one gives a doubled separator.
            path = nameConfigFilePath;
            // Created here so the static save methods can fill fields straight away without a
            // Load.
            infoXml_screen1 = new ToolBarStateXml();
            infoXml_screen2 = new ToolBarStateXml();
        }
        /// <summary>
        /// 設定をファイルに保存する
        /// </summary>
        public void Save()
        {
            // The two files are written in turn; if the first write throws, the second is skipped,
            // but a first file already written stays on disk.
            try
            {
                ToolBarStateXml.Serialize(path + "\\ToolBarState_Screen1.info", infoXml_screen1);
                ToolBarStateXml.Serialize(path + "\\ToolBarState_Screen2.info", infoXml_screen2);
            }
           catch(Exception e)
            {
                // The exception is logged at Debug level and not rethrown, so no write error
                // reaches the caller.
                LogOut.WriteLine(e.Message+Environment.NewLine + e.StackTrace , LogOut.LogLevel.Debug);
            }
        }
        /// <summary>
        /// 設定をファイルから取得する
        /// </summary>
        public void Load()
        {
            try
            {
                // Replaces the objects made in the constructor, so values set on this instance
                // before Load are discarded.
                infoXml_screen1 = ToolBarStateXml.Deserialize(path + "\\ToolBarState_Screen1.info");
                infoXml_screen2 = ToolBarStateXml.Deserialize(path + "\\ToolBarState_Screen2.info");
                // Reached only when both reads succeed.
                isLoaded = true;
            }
            catch(Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                // Any failure nulls both objects, including a missing second file after the first
                // was read, so the pair is never half loaded.
                infoXml_screen1 = null;
                infoXml_screen2 = null;
            }
            
        }

     

 
        #region ファイル類の保存・取得用

        /// <summary>
        /// ツールバーのライブ時の表示状態を保存する
        /// </summary>
        /// <param name="path">設定ファイルが存在するフォルダのパス</param>
        /// <returns>保存に成功で「true」、失敗で「false」</returns>
        public static bool SaveLive(string path)
        {
            // A fresh instance starts from defaults, so a group whose view is null is saved with
            // default values rather than with values saved earlier.
            ToolBarStateSave save = new ToolBarStateSave(path);
           
            // Colour view of screen 1: the only group that also stores the privacy-mode flag, six
            // values in all.
            if (WorkSpace.workSpace_view1_color != null)
            {
                save.infoXml_screen1.Color_Bone = WorkSpace.workSpace_view1_color.Bone_live;
                save.infoXml_screen1.Color_Guide_line = WorkSpace.workSpace_view1_color.GuideLine_live;
                save.infoXml_screen1.Color_Kagami = WorkSpace.workSpace_view1_color.Kagami_live;
                save.infoXml_screen1.Color_Marker = WorkSpace.workSpace_view1_color.Marker_live;
                save.infoXml_screen1.Color_PrivacyModo = WorkSpace.workSpace_view1_color.PrivacyModo_live;
                save.infoXml_screen1.Color_Protractor = WorkSpace.workSpace_view1_color.Protractor_live;
            }
          

            // Depth view group: five flags, with no privacy-mode or 3D-depth value.
            if (WorkSpace.workSpace_DepthVideo1 != null)
            {

                save.infoXml_screen1.Depth_Bone = WorkSpace.workSpace_DepthVideo1.Bone_live;
                save.infoXml_screen1.Depth_Guide_line = WorkSpace.workSpace_DepthVideo1.GuideLine_live;
                save.infoXml_screen1.Depth_Kagami = WorkSpace.workSpace_DepthVideo1.Kagami_live;
                save.infoXml_screen1.Depth_Marker = WorkSpace.workSpace_DepthVideo1.Marker_live;
                save.infoXml_screen1.Depth_Protractor = WorkSpace.workSpace_DepthVideo1.Protractor_live;
            }
            // 3D view group: the same five flags plus Depth3D, six values in all.
            if (WorkSpace.workSpace_view1_3D != null)
            {

                save.infoXml_screen1.P3D_Bone = WorkSpace.workSpace_view1_3D.Bone_live;
                save.infoXml_screen1.P3D_Guide_line = WorkSpace.workSpace_view1_3D.GuideLine_live;
                save.infoXml_screen1.P3D_Kagami = WorkSpace.workSpace_view1_3D.Kagami_live;
                save.infoXml_screen1.P3D_Marker = WorkSpace.workSpace_view1_3D.Marker_live;
                save.infoXml_screen1.P3D_Protractor = WorkSpace.workSpace_view1_3D.Protractor_live;
                save.infoXml_screen1.P3DDepth3D = WorkSpace.workSpace_view1_3D.Depth3D_Live;
            }
            // Screen 2 repeats the three groups, reading the second set of views into the second
            // object.
            if (WorkSpace.workSpace_view2_color != null)
            {
                save.infoXml_screen2.Color_Bone = WorkSpace.workSpace_view2_color.Bone_live;
                save.infoXml_screen2.Color_Guide_line = WorkSpace.workSpace_view2_color.GuideLine_live;
                save.infoXml_screen2.Color_Kagami = WorkSpace.workSpace_view2_color.Kagami_live;
                save.infoXml_screen2.Color_Marker = WorkSpace.workSpace_view2_color.Marker_live;
                save.infoXml_screen2.Color_PrivacyModo = WorkSpace.workSpace_view2_color.PrivacyModo_live;
                save.infoXml_screen2.Color_Protractor = WorkSpace.workSpace_view2_color.Protractor_live;
            }
          
            // With no depth video on screen 2, its five Depth fields in the second file keep their
            // defaults.
            if (WorkSpace.workSpace_DepthVideo2 != null)
            {

                save.infoXml_screen2.Depth_Bone = WorkSpace.workSpace_DepthVideo2.Bone_live;
                save.infoXml_screen2.Depth_Guide_line = WorkSpace.workSpace_DepthVideo2.GuideLine_live;
                save.infoXml_screen2.Depth_Kagami = WorkSpace.workSpace_DepthVideo2.Kagami_live;
                save.infoXml_screen2.Depth_Marker = WorkSpace.workSpace_DepthVideo2.Marker_live;
                save.infoXml_screen2.Depth_Protractor = WorkSpace.workSpace_DepthVideo2.Protractor_live;
            }
            // The 3D group is copied last, but order does not matter because each group writes
            // separate fields.
            if (WorkSpace.workSpace_view2_3D != null)
            {

                save.infoXml_screen2.P3D_Bone = WorkSpace.workSpace_view2_3D.Bone_live;
                save.infoXml_screen2.P3D_Guide_line = WorkSpace.workSpace_view2_3D.GuideLine_live;
                save.infoXml_screen2.P3D_Kagami = WorkSpace.workSpace_view2_3D.Kagami_live;
                save.infoXml_screen2.P3D_Marker = WorkSpace.workSpace_view2_3D.Marker_live;
                save.infoXml_screen2.P3D_Protractor = WorkSpace.workSpace_view2_3D.Protractor_live;
                save.infoXml_screen2.P3DDepth3D = WorkSpace.workSpace_view2_3D.Depth3D_Live;

            }
            // All three modes write the same two file names, so only the folder passed in keeps
            // live and playback states apart; reusing a folder overwrites the earlier mode.
            save.Save();
            return true;
        }
        /// <summary>
        /// ツールバーの再生1時の表示状態を保存する
        /// </summary>
        /// <param name="path">設定ファイルが存在するフォルダのパス</param>
        /// <returns>保存に成功で「true」、失敗で「false」</returns>
        public static bool SavePlay1(string path)
        {
            // Same mapping as SaveLive, but it reads the play1 member of each view instead of the
            // live one.
            ToolBarStateSave save = new ToolBarStateSave(path);

            // Only a view that is not null contributes; its six colour toggles go into the first
            // object.
            if (WorkSpace.workSpace_view1_color != null)
            {
                save.infoXml_screen1.Color_Bone = WorkSpace.workSpace_view1_color.Bone_play1;
                save.infoXml_screen1.Color_Guide_line = WorkSpace.workSpace_view1_color.GuideLine_play1;
                save.infoXml_screen1.Color_Kagami = WorkSpace.workSpace_view1_color.Kagami_play1;
                save.infoXml_screen1.Color_Marker = WorkSpace.workSpace_view1_color.Marker_play1;
                save.infoXml_screen1.Color_PrivacyModo = WorkSpace.workSpace_view1_color.PrivacyModo_play1;
                save.infoXml_screen1.Color_Protractor = WorkSpace.workSpace_view1_color.Protractor_play1;
            }
        
         
            // Depth group for screen 1 with playback-1 values, five fields.
            if (WorkSpace.workSpace_DepthVideo1 != null)
            {

                save.infoXml_screen1.Depth_Bone = WorkSpace.workSpace_DepthVideo1.Bone_play1;
                save.infoXml_screen1.Depth_Guide_line = WorkSpace.workSpace_DepthVideo1.GuideLine_play1;
                save.infoXml_screen1.Depth_Kagami = WorkSpace.workSpace_DepthVideo1.Kagami_play1;
                save.infoXml_screen1.Depth_Marker = WorkSpace.workSpace_DepthVideo1.Marker_play1;
                save.infoXml_screen1.Depth_Protractor = WorkSpace.workSpace_DepthVideo1.Protractor_play1;
            }
            // 3D group for screen 1; Depth3D_Play1 supplies the extra 3D depth flag.
            if (WorkSpace.workSpace_view1_3D != null)
            {

                save.infoXml_screen1.P3D_Bone = WorkSpace.workSpace_view1_3D.Bone_play1;
                save.infoXml_screen1.P3D_Guide_line = WorkSpace.workSpace_view1_3D.GuideLine_play1;
                save.infoXml_screen1.P3D_Kagami = WorkSpace.workSpace_view1_3D.Kagami_play1;
                save.infoXml_screen1.P3D_Marker = WorkSpace.workSpace_view1_3D.Marker_play1;
                save.infoXml_screen1.P3D_Protractor = WorkSpace.workSpace_view1_3D.Protractor_play1;
                save.infoXml_screen1.P3DDepth3D = WorkSpace.workSpace_view1_3D.Depth3D_Play1;
            }
            // Screen 2 colour group, including privacy mode, copied into the second object.
            if (WorkSpace.workSpace_view2_color != null)
            {
                save.infoXml_screen2.Color_Bone = WorkSpace.workSpace_view2_color.Bone_play1;
                save.infoXml_screen2.Color_Guide_line = WorkSpace.workSpace_view2_color.GuideLine_play1;
                save.infoXml_screen2.Color_Kagami = WorkSpace.workSpace_view2_color.Kagami_play1;
                save.infoXml_screen2.Color_Marker = WorkSpace.workSpace_view2_color.Marker_play1;
                save.infoXml_screen2.Color_PrivacyModo = WorkSpace.workSpace_view2_color.PrivacyModo_play1;
                save.infoXml_screen2.Color_Protractor = WorkSpace.workSpace_view2_color.Protractor_play1;
            }
      
            // Screen 2 depth group; it is skipped when that view is null.
            if (WorkSpace.workSpace_DepthVideo2 != null)
            {

                save.infoXml_screen2.Depth_Bone = WorkSpace.workSpace_DepthVideo2.Bone_play1;
                save.infoXml_screen2.Depth_Guide_line = WorkSpace.workSpace_DepthVideo2.GuideLine_play1;
                save.infoXml_screen2.Depth_Kagami = WorkSpace.workSpace_DepthVideo2.Kagami_play1;
                save.infoXml_screen2.Depth_Marker = WorkSpace.workSpace_DepthVideo2.Marker_play1;
                save.infoXml_screen2.Depth_Protractor = WorkSpace.workSpace_DepthVideo2.Protractor_play1;
            }
            // Screen 2 3D group, the same six fields as for screen 1.
            if (WorkSpace.workSpace_view2_3D != null)
            {
                save.infoXml_screen2.P3D_Bone = WorkSpace.workSpace_view2_3D.Bone_play1;
                save.infoXml_screen2.P3D_Guide_line = WorkSpace.workSpace_view2_3D.GuideLine_play1;
                save.infoXml_screen2.P3D_Kagami = WorkSpace.workSpace_view2_3D.Kagami_play1;
                save.infoXml_screen2.P3D_Marker = WorkSpace.workSpace_view2_3D.Marker_play1;
                save.infoXml_screen2.P3D_Protractor = WorkSpace.workSpace_view2_3D.Protractor_play1;
                save.infoXml_screen2.P3DDepth3D = WorkSpace.workSpace_view2_3D.Depth3D_Play1;
            }
            // Writes the playback-1 state under the two file names shared by every mode.
            save.Save();
            return true;
        }
        /// <summary>
        /// ツールバーの再生2時の表示状態を保存する
        /// </summary>
        /// <param name="path">設定ファイルが存在するフォルダのパス</param>
        /// <returns>保存に成功で「true」、失敗で「false」</returns>
        public static bool SavePlay2(string path)
        {
            // Playback-2 counterpart of SavePlay1: the same field mapping, reading the play2
            // members.
            ToolBarStateSave save = new ToolBarStateSave(path);

            // Screen 1 colour toggles, privacy mode included, from their play2 values.
            if (WorkSpace.workSpace_view1_color != null)
            {
                save.infoXml_screen1.Color_Bone = WorkSpace.workSpace_view1_color.Bone_play2;
                save.infoXml_screen1.Color_Guide_line = WorkSpace.workSpace_view1_color.GuideLine_play2;
                save.infoXml_screen1.Color_Kagami = WorkSpace.workSpace_view1_color.Kagami_play2;
                save.infoXml_screen1.Color_Marker = WorkSpace.workSpace_view1_color.Marker_play2;
                save.infoXml_screen1.Color_PrivacyModo = WorkSpace.workSpace_view1_color.PrivacyModo_play2;
                save.infoXml_screen1.Color_Protractor = WorkSpace.workSpace_view1_color.Protractor_play2;
            }
           
            // Screen 1 depth toggles, five fields.
            if (WorkSpace.workSpace_DepthVideo1 != null)
            {

                save.infoXml_screen1.Depth_Bone = WorkSpace.workSpace_DepthVideo1.Bone_play2;
                save.infoXml_screen1.Depth_Guide_line = WorkSpace.workSpace_DepthVideo1.GuideLine_play2;
                save.infoXml_screen1.Depth_Kagami = WorkSpace.workSpace_DepthVideo1.Kagami_play2;
                save.infoXml_screen1.Depth_Marker = WorkSpace.workSpace_DepthVideo1.Marker_play2;
                save.infoXml_screen1.Depth_Protractor = WorkSpace.workSpace_DepthVideo1.Protractor_play2;
            }
            // Screen 1 3D toggles plus Depth3D_Play2.
            if (WorkSpace.workSpace_view1_3D != null)
            {

                save.infoXml_screen1.P3D_Bone = WorkSpace.workSpace_view1_3D.Bone_play2;
                save.infoXml_screen1.P3D_Guide_line = WorkSpace.workSpace_view1_3D.GuideLine_play2;
                save.infoXml_screen1.P3D_Kagami = WorkSpace.workSpace_view1_3D.Kagami_play2;
                save.infoXml_screen1.P3D_Marker = WorkSpace.workSpace_view1_3D.Marker_play2;
                save.infoXml_screen1.P3D_Protractor = WorkSpace.workSpace_view1_3D.Protractor_play2;
                save.infoXml_screen1.P3DDepth3D = WorkSpace.workSpace_view1_3D.Depth3D_Play2;
            }
            // Screen 2 colour toggles into the second object.
            if (WorkSpace.workSpace_view2_color != null)
            {
                save.infoXml_screen2.Color_Bone = WorkSpace.workSpace_view2_color.Bone_play2;
                save.infoXml_screen2.Color_Guide_line = WorkSpace.workSpace_view2_color.GuideLine_play2;
                save.infoXml_screen2.Color_Kagami = WorkSpace.workSpace_view2_color.Kagami_play2;
                save.infoXml_screen2.Color_Marker = WorkSpace.workSpace_view2_color.Marker_play2;
                save.infoXml_screen2.Color_PrivacyModo = WorkSpace.workSpace_view2_color.PrivacyModo_play2;
                save.infoXml_screen2.Color_Protractor = WorkSpace.workSpace_view2_color.Protractor_play2;
            }
           
            // Screen 2 depth toggles; null views leave defaults.
            if (WorkSpace.workSpace_DepthVideo2 != null)
            {

                save.infoXml_screen2.Depth_Bone = WorkSpace.workSpace_DepthVideo2.Bone_play2;
                save.infoXml_screen2.Depth_Guide_line = WorkSpace.workSpace_DepthVideo2.GuideLine_play2;
                save.infoXml_screen2.Depth_Kagami = WorkSpace.workSpace_DepthVideo2.Kagami_play2;
                save.infoXml_screen2.Depth_Marker = WorkSpace.workSpace_DepthVideo2.Marker_play2;
                save.infoXml_screen2.Depth_Protractor = WorkSpace.workSpace_DepthVideo2.Protractor_play2;
            }
            // Screen 2 3D toggles plus Depth3D_Play2.
            if (WorkSpace.workSpace_view2_3D != null)
            {

                save.infoXml_screen2.P3D_Bone = WorkSpace.workSpace_view2_3D.Bone_play2;
                save.infoXml_screen2.P3D_Guide_line = WorkSpace.workSpace_view2_3D.GuideLine_play2;
                save.infoXml_screen2.P3D_Kagami = WorkSpace.workSpace_view2_3D.Kagami_play2;
                save.infoXml_screen2.P3D_Marker = WorkSpace.workSpace_view2_3D.Marker_play2;
                save.infoXml_screen2.P3D_Protractor = WorkSpace.workSpace_view2_3D.Protractor_play2;
                save.infoXml_screen2.P3DDepth3D = WorkSpace.workSpace_view2_3D.Depth3D_Play2;

            }
            // Saves both files; any write error is logged inside Save.
            save.Save();
            return true;
        }

        #endregion
    }
}
