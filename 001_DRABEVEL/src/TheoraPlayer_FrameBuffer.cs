/*
 * Buffers decoded colour frames of a recorded video in blocks of 64 consecutive frames, which a
 * background thread started by the constructor reads ahead. The thread seeks to each frame's
 * offset from listFilePosition_play_color, decodes it through BodyFile, and stores the block in
 * FrameBlocks, keyed by its first frame index. Once MAX_BLOCK_NUM blocks are held, it replaces
 * them in rotation. GetFrame maps an index to its block; on a miss it points the thread there
 * through JumpBlock, shows a wait cursor and polls until the block arrives. JumpBlock and
 * FrameBlocks are guarded by AccessLock, and Dispose stops the thread and waits for it to end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace DRABEVEL
{
	// カメラデータフレームのバッファ処理
	class TheoraPlayer_FrameBuffer : IDisposable
	{
		//指定のブロックへジャンプする
		private long jumpBlock = -1;
		public long JumpBlock
		{
			get { lock (AccessLock) { return jumpBlock; } }
			set { lock (AccessLock) { jumpBlock = value; } }
		}

		//4KMAX
		int MAX_BLOCK_NUM = 25;
		/// <summary>
		/// Block keys are multiples of 64: index 200 falls in block 192 at relative position 8.
		/// </summary>
		private const int BLOCK_SIZE = 64;
		//バッファ用スレッド
		private Thread FrameBufferManagerThread;
		private object AccessLock = new object();

		//フレームを保存する変数
		Dictionary<long, List<Frame>> FrameBlocks = new Dictionary<long, List<Frame>>();
		FileStream filePlay;
		List<long> listFilePosition_play_color;
		byte numVideo = 1;
		int currentBlockFrameWriting = 0;

		//構造体
		private struct Frame
		{
			public ImageSource frameColor;
			public long timeStamp;
		}

		//バッファスレッドの終了
		private bool active = true;

		//ジャンプ
		private bool jump = false;
		//ジャンプ先のIndex
		private long currentGetFrame = 0;
		//現在のIndex
		private long currentFrame = 0;

		/// <summary>
		/// パースを終了するフラグ
		/// </summary>
		private bool ending = false;

		public TheoraPlayer_FrameBuffer(FileStream filePlay, List<long> listFilePosition_play_color, byte numVideo, int video_ResolutionWidth)
		{
			// Larger frames mean fewer cached blocks: 640 wide gives 15 blocks (960 frames), 1280
			// gives 12, 1920 gives 8, and any other width keeps 25.
			switch (video_ResolutionWidth)
			{
				case 640:
					MAX_BLOCK_NUM = 15;
					break;
				case 1280:
					MAX_BLOCK_NUM = 12;
					break;
				case 1920:
					MAX_BLOCK_NUM = 8;
					break;
			}

			this.filePlay = filePlay;
			this.listFilePosition_play_color = listFilePosition_play_color;
			this.numVideo = numVideo;
			// 指定したスレッドを実行するクラスを初期化し、バックグラウンド処理を始める
			FrameBufferManagerThread = new Thread(new ThreadStart(FrameBufferManager));
			FrameBufferManagerThread.Start();
		}
		//スレッドから呼び出されるメソッド
		private void FrameBufferManager()
		{
			try
			{
				while (active)
				{
					//JumpBlockが-1でない場合
					if (JumpBlock != -1)
					{
						currentFrame = JumpBlock;
						// The thread reads ahead while jumping, or while it is at most
						// MAX_BLOCK_NUM-2 blocks past currentGetFrame; with 15 blocks, that is up
						// to 13 blocks ahead.
						jump = true;
					}
					//currentFrameが最後のブロックにたどり着く前
					if (jump || (((currentFrame - currentGetFrame) / BLOCK_SIZE) <= MAX_BLOCK_NUM - 2))
					{
						// バッファ用スレッドの終りかどうか
						if (currentFrame < listFilePosition_play_color.Count)
						{
							// バッファにでーたを保存する変数
							List<Frame> block = new List<Frame>();

							for (int i = 0; i < BLOCK_SIZE; i++)
							{
								Frame frame;
								frame.frameColor = null;
								frame.timeStamp = 0;

								// Frames past the end of the list are skipped, so the final block
								// can hold fewer than 64 entries.
								if (currentFrame < listFilePosition_play_color.Count)
								{
									try
									{
										// 記録位置に移動し、読み込み
										filePlay.Seek(listFilePosition_play_color[(int)currentFrame], SeekOrigin.Begin);
										//フレームを取得
										if (numVideo == 1)
										{
											BodyFile.PlayFileGeneric_GetFrameColorVideo1(BodyFile.Version, ref frame.frameColor, filePlay, ref frame.timeStamp);
										}
										else
										{
											BodyFile.PlayFileGeneric_GetFrameColorVideo2(BodyFile.Version, ref frame.frameColor, filePlay, ref frame.timeStamp);
										}
									}
									catch (Exception ex)
									{
										// A failed decode is logged, and the frame is still added
										// with a null image and timestamp 0, so positions inside
										// the block stay aligned.
										LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
									}
									try
									{
										block.Add(frame);
									}
									catch
									{
										//Onselectedで削除した場合など
										if (!active)
										{
											return;
										}
									}
									// 1フレーム分のデータを読み込んだ
									currentFrame++;
								}
							}
							lock (AccessLock)
							{
							if (FrameBlocks.Count < MAX_BLOCK_NUM)
							{
								try
								{
									//ブロックを追加する
									FrameBlocks.Add((currentFrame - block.Count), block);
								}
								catch
								{
									//エラーの場合、recordが1になるフレーム後
								}
								currentBlockFrameWriting++;
							}
							else
							{
								if (currentBlockFrameWriting >= MAX_BLOCK_NUM)
								{
									currentBlockFrameWriting = 0;
								}
								// When the cache is full, the entry at position
								// currentBlockFrameWriting is evicted, and that position cycles
								// from 0 to MAX_BLOCK_NUM-1.
								FrameBlocks.Remove(FrameBlocks.ElementAt(currentBlockFrameWriting).Key);
								try
								{
									FrameBlocks.Add((currentFrame - block.Count), block);
								}
								catch
								{
									// A duplicate key makes Add throw, and the rotation position
									// then advances twice.
									currentBlockFrameWriting++;
								}
								currentBlockFrameWriting++;
							}
							}
							if (jump)
							{
								// The jump is cleared only after its block is stored, so
								// sequential read-ahead resumes from there.
								jump = false;
								JumpBlock = -1;	// ジャンプブロックの初期化
							}
						}

					}
				}
			}
			catch
			{

			}
		}

		// カメラデータフレームの取得関数
		//	index : 取り出したいのフレーム番号
		//	cameraColor : 取得したフレームのイメージデータ
		// return : WAIT中はtrue falseはスキップ
		public bool GetFrame(long index, ref ImageSource cameraColor)
		{

			//インデックスからブロック番号を取り出す
			long blockIndex = ((index / BLOCK_SIZE)) * BLOCK_SIZE;
			// result becomes true only if the wait loop ran, telling the caller a wait occurred.
			bool result = false;

			//ブロック内の相対位置
			int relativeIndex = (int)(index - blockIndex);

			//ブロックが無かった場合
			if (!HasBlock(blockIndex))
			{
				//待機回数カウント用
				byte sleep_count = 0;
				//アクセスした場所からブロック取得
				JumpBlock = blockIndex;
				// currentGetFrame tells the thread where playback now is, which resets its
				// read-ahead distance.
				currentGetFrame = blockIndex;
				//雑にずらす
				Thread.Sleep(500);

				MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				() =>
				{
					Mouse.OverrideCursor = Cursors.Wait;
				}));

				// ブロックを取得したかどうか
				while ((!(HasBlock(blockIndex))
									// ジャンプ先->ジャンプ先にいる
					|| (((currentFrame - currentGetFrame) / BLOCK_SIZE) < 2)// <=だと全部一度に登録する
					//残りのフレーム数
					&& ((listFilePosition_play_color.Count > (BLOCK_SIZE * 2) && (listFilePosition_play_color.Count - currentGetFrame > BLOCK_SIZE * 2)))))
				{
					// 一定間隔でフレームを取得できているかを調べる
					Thread.Sleep(500);
					// Each pass sleeps 500 ms. The wait ends once the block exists and, when more
					// than 128 frames remain past currentGetFrame, the reader is at least two
					// blocks past it.
					if (ending)
					{
						MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
						() =>
						{
							Mouse.OverrideCursor = null;
						}));
						// Dispose sets ending, so a pending wait restores the cursor and returns
						// false.
						return false;
					}

					sleep_count++;

					// 一定回数読めなかったら
					if (sleep_count >= 3)
					{
						// After three or more polls, JumpBlock is reasserted if currentGetFrame
						// has moved to another block.
						if (currentGetFrame != blockIndex)
						{
							// 読もうとしているところを読み場所に指定する
							JumpBlock = blockIndex;
						}
					}
					result = true;
				}
				MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				() =>
				{
					Mouse.OverrideCursor = null;
				}));
				try
				{
					// 指定したブロックから指定したフレームを出力
					lock (AccessLock) { cameraColor = FrameBlocks[blockIndex][relativeIndex].frameColor; }
					return result;
				}
				catch
				{
					// A block evicted after the wait, or a relative index beyond a short final
					// block, ends up here.
					cameraColor = null;
					return false;
				}
			}
			else
			{
				//エラーが起こった場合
				try
				{
					// 指定したブロックから指定したフレームを出力
					lock (AccessLock) { cameraColor = FrameBlocks[blockIndex][relativeIndex].frameColor; }
				}
				catch
				{
					cameraColor = null;
					return false;
				}
				//スレッドで使う
				currentGetFrame = blockIndex;
				// On a hit, the thread keeps reading ahead of this block, and false is returned
				// because no wait occurred.
				return result;
			}
		}

		private bool HasBlock(long blockIndex)
		{
			lock (AccessLock) { return FrameBlocks.ContainsKey(blockIndex); }
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			//アクセスしないようにフラグを立てる
			ending = true;
			if (disposing)
			{
				// Clearing active ends the thread's loop, and the thread is then polled every 100
				// ms until it has exited.
				active = false;
				//終わるまで
				while (FrameBufferManagerThread.IsAlive)
				{
					Thread.Sleep(100);
				}
			}
		}
	}
}
