using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RalletraControl.DataBase;
using RalletraControl.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using ValdaTor.ViewModels;

namespace ValdaTor
{
	/// <summary>
	/// Base for screens. As a conductor it keeps one active child screen at a time.
	/// </summary>
	public class ViewModelBase : Conductor<IScreen>.Collection.OneActive
	{
		/// <summary>
		/// Guards BackPage so a second back request is ignored while one is still running.
		/// </summary>
		private bool isBack;

		/// <summary>
		/// 窗口管理
		/// </summary>
		public IWindowManager WindowManager
		{
			// Resolved on every access. It is registered as a single instance, so it is the same
			// object each time.
			get { return IoC.Get<IWindowManager>(); }
		}

		/// <summary>
		/// 事件聚合
		/// </summary>
		public IEventAggregator EventAggregator
		{
			get { return IoC.Get<IEventAggregator>(); }
		}

		/// <summary>
		/// 当前视图
		/// </summary>
		public UserControl CurrentView
		{
			// At most one of CurrentView and CurrentWindow is non-null, depending on the attached
			// view's type.
			get { return this.GetView() as UserControl; }
		}

		/// <summary>
		/// 窗口hander
		/// </summary>
		public System.Windows.Window CurrentWindow
		{
			get { return this.GetView() as System.Windows.Window; }
		}


		public async Task BackPage()
		{
			if (!isBack)
			{
				isBack = true;
				await BackPageOperate();
				isBack = false;
			}
		}

		/// <summary>
		/// 加载等待loading
		/// </summary>
		/// <param name="isLoading"></param>
		public async Task LoadingOperate(bool isLoading,string loadingText="",bool isPrimaryBrush=true)
		{
			await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran()
			{ MessageType = MainMessageType.Loading, IsLoading = isLoading, LoadingText=loadingText,IsPrimaryBrush=isPrimaryBrush });
		}

		/// <summary>
		/// 操作loading事件
		/// </summary>
		/// <param name="action"></param>
		/// <param name="loadingText">提示文本</param>
		/// <param name="isPrimaryBrush">是否全局加载</param>
		/// <returns></returns>
		public async Task LoadingDataOperateInfo(Action action,string loadingText= "加载中...",bool isPrimaryBrush=true)
		{
			await LoadingOperate(true, loadingText, isPrimaryBrush);
			try
			{
				action?.Invoke();
			}
			finally
			{
				await LoadingOperate(false);
			}
		}


		/// <summary>
		/// 操作loading事件
		/// </summary>
		/// <param name="task"></param>
		/// <param name="loadingText">提示文本</param>
		/// <param name="isPrimaryBrush">是否全局加载</param>
		/// <returns></returns>
		public async Task LoadingDataOperateInfo(Task task, string loadingText = "加载中...", bool isPrimaryBrush = true)
		{
		
			// The task may already be running when passed in. The loading prompt only covers the
			// time until it finishes.
			await LoadingOperate(true, loadingText, isPrimaryBrush);
			try
			{
				await task;
			}
			finally
			{
				await LoadingOperate(false);
			}
		}

		/// <summary>
		/// 提示-
		/// </summary>
		/// <param name="content"></param>
		public async void NotifyInfo(string content)
		{
			await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran()
			{ MessageType = MainMessageType.TextPrompt, IsShowTextPrompt = true, PromptText = content});
		}

		/// <summary>
		/// 统一切换线程到ui线程
		/// </summary>
		/// <param name="act">执行action</param>
		public void CrossUIThreadShow(System.Action act)
		{
			// Dispatcher.Invoke blocks until act has run. With no attached view, act never runs.
			if (CurrentWindow != null)
				CurrentWindow.Dispatcher.Invoke(act);
			else if (this.GetView() is UserControl user)
				user.Dispatcher.Invoke(act);
		}

		/// <summary>
		///  创建新的实体类，字段复制
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="obj"></param>
		/// <returns></returns>
		public T ReCreateObject<T>(object obj)
		{
			try
			{
				// Copies fields through a JSON round trip. Any serialization failure gives
				// default(T).
				return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(Newtonsoft.Json.JsonConvert.SerializeObject(obj));
			}
			catch (Exception)
			{

			}
			return default(T);
		}

		/// <summary>
		/// 导航至home
		/// </summary>
		public async void NavigationToHome()
		{
			await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran() { MessageType = MainMessageType.HomeView });
		}

		/// <summary>
		/// 导航到指定页面
		/// </summary>
		public Task NavigationToView(IScreen vm)
		{
			return base.ActivateItemAsync(vm);
		}

		/// <summary>
		/// 检查webapi返回的数据
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="res"></param>
		/// <returns></returns>
		public bool CheckIsHandleData<T>(DataResponse<T> res,bool isCheckData=true,bool isWantPrompt=true) where T : class, new()
		{
			if (res != null)
			{

				// A "401" code sends the user to the login view and returns false without a
				// prompt.
				if (res.Code == "401")
				{
					CrossUIThreadShow( async () =>
					 {
						 await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran { MessageType = MainMessageType.LoginView});
					 });
					return false;
				}
				else if(!isCheckData || res.Data != null || !string.IsNullOrEmpty(res.Msg))
				{
					return true;
				}
			}

			// Reached for a null response, or for one with no data and no message.
			if (isWantPrompt)
				NotifyInfo("网络不给力啊,请检查网络设置");
			return false;
		}

		/// <summary>
		/// 响应数据处理
		/// </summary>
		public async Task<DataResponse<T>> DataHandle<T>(Func<Task<DataResponse<T>>> func,bool isWantPrompt=true) where T : class, new()
		{
			try
			{
				var result = await func?.Invoke();
				if (CheckIsHandleData(result, isWantPrompt: isWantPrompt))
				{
					return result;
				}
			}
			catch (Exception)
			{
				if (isWantPrompt)
					NotifyInfo("网络不稳定,稍后再试!");
			}
			// Failures return an empty response, never null.
			return new DataResponse<T>();
		}

		/// <summary>
		/// 删除缓存信息
		/// </summary>
		/// <param name="cName"></param>
		/// <returns></returns>
		public async Task<bool> DeleteContentData(string cName)
		{
			return await UserDBContext.Instance.DeleteEntity< UserDataCacheTable, string>(cName);
		}

		/// <summary>
		/// 保存缓存内容
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="t"></param>
		/// <returns></returns>
		public async Task SaveContentInfo<T>(T t,string cacheName)
		{
			// Null values are not cached.
			if (t != null)
			{
				await UserDBContext.Instance.AddEntity(new UserDataCacheTable() { CacheName = cacheName, CacheContent = Newtonsoft.Json.JsonConvert.SerializeObject(t) });
			}
		}

		/// <summary>
		/// 获取缓存集合
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="predicate"></param>
		/// <returns></returns>
		public async Task<List<T>> GetContentInfo<T>(Expression<Func<UserDataCacheTable, bool>> predicate)
		{
			var items = await UserDBContext.Instance.GetEntityListByWhere<UserDataCacheTable>(predicate);
			// Gives an empty list, never null, when nothing matches.
			if (items != null && items.Count() > 0)
			{
				List<T> ts = new List<T>();
				foreach (var item in items)
				{
					ts.Add(Newtonsoft.Json.JsonConvert.DeserializeObject<T>(item.CacheContent));
				}
				return ts;
			}
			return new List<T>();
		}


		/// <summary>
		/// 获取缓存信息
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="cacheName"></param>
		/// <returns></returns>
		public async Task<T> GetContentInfo<T>(string cacheName)
		{
			var data = await UserDBContext.Instance.GetEntityByWhere<UserDataCacheTable>(p => p.CacheName == cacheName);
			// A missing row or empty content gives default(T).
			if (!string.IsNullOrEmpty(data?.CacheContent))
			{
				return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(data.CacheContent);
			}
			return default(T);
		}

		/// <summary>
		/// 序列化转换为对象
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="str"></param>
		/// <param name="isDecry">是否解密</param>
		/// <param name="isBase64">是否Base64解码</param>
		/// <returns></returns>
		public T ConvertToObject<T>(string str,bool isDecry=false,bool isBase64=false)
		{
			if (!string.IsNullOrEmpty(str))
			{
                // Decrypts first, then Base64-decodes. This undoes ConvertToEncryString, which
                // Base64-encodes before encrypting.
                if(isDecry)
                    str = Common.DecryptString(0, str, true);
                if (isBase64)
                    str = Encoding.UTF8.GetString(Convert.FromBase64String(str));
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(str);
			}
			return default(T);
		}


        /// <summary>
        /// 对象转换为序列化字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public string ConvertToEncryString<T>(T t, bool isEncry = false, bool isBase64 = false)
        {
            var sStr = Newtonsoft.Json.JsonConvert.SerializeObject(t);
            // Base64 is applied before encryption. ConvertToObject reverses the steps in the
            // opposite order.
            if (isBase64)
                sStr = Convert.ToBase64String(Encoding.UTF8.GetBytes(sStr));
            if (!isEncry)
                return sStr;
            return Common.EncryptString(0, sStr,true);
        }
    

		/// <summary>
		/// 格式化文件大小
		/// </summary>
		/// <param name="size"></param>
		/// <returns></returns>
		public string GetFormatSize(long size)
		{
			// 1536 gives "1.5KB", 5242880 gives "5MB". Sizes under 1 MB always show as KB.
			if (size < 1024 * 1024)
				return Math.Round(size / 1024.0, 2) + "KB";
			if (size < 1024 * 1024 * 1024)
				return Math.Round(size / 1024.0 / 1024.0, 2) + "MB";
			return Math.Round(size / 1024.0 / 1024.0 / 1024.0, 2) + "GB";
		}
    

		/// <summary>
		/// 获取音频资源
		/// </summary>
		/// <param name="word"></param>
		/// <returns></returns>
		public async Task<byte[]> GetAndSaveWordPronounce(string word, bool isUS)
		{
			// Cache files are named by the MD5 of the word, which avoids characters not allowed in
			// file names, and by the accent.
			var fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SoundCache", Common.MD5EncryptString(word) + (isUS ? "_us" : "_en"));
			if (!File.Exists(fileName))
			{
				// Offline with nothing cached returns null.
				if (!Common.CheckNetWorkConnection())
					return null;
				var buff = await FileService.ServiceInstance.GetWordsVoiceFileInfo(word, isUS);
				// An empty download is not written, so a later call downloads again.
				if (buff.Length > 0)
				{
					if (!Directory.Exists(Path.GetDirectoryName(fileName)))
						Directory.CreateDirectory(Path.GetDirectoryName(fileName));
					File.WriteAllBytes(fileName, buff);
				}
				return buff;
			}
			else
			{
				return File.ReadAllBytes(fileName);
			}
		}

		/// <summary>
		/// 上次退出时的状态
		/// </summary>
		/// <returns></returns>
		protected virtual Task OnReLoaded()
		{
			// Default no-op hook for subclasses to override.
			return Task.Delay(1);
		}

		/// <summary>
		/// 重新执行OnLoaded逻辑
		/// 
		/// </summary>
		/// <returns></returns>
		protected virtual Task OnInitialize()
		{
			return Task.Delay(1);
		}

		/// <summary>
		/// 自定义返回按钮事件
		/// </summary>
		protected virtual async Task BackPageOperate()
		{
			// Sends the back message to the parent conductor's channel. For any other parent,
			// nothing is published.
			if (this.Parent is MainViewModel)
				await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran() { MessageType = MainMessageType.Back });
			else if (this.Parent is HomeViewModel)
				await EventAggregator.PublishOnUIThreadAsync(new HomeMessageTran() { MessageType = HomeMessageType.Back });
		}

		/// <summary>
		/// 下载完成
		/// </summary>
		/// <param name="item"></param>
		/// <param name="e"></param>
		public virtual void DownloadCompleted(RaldaVel.Background.BackgroundFileItem item, UpDownProgressEventArgs e) { }

		/// <summary>
		/// 下载进度
		/// </summary>
		/// <param name="item"></param>
		/// <param name="e"></param>
		public virtual void DownloadProgressed(RaldaVel.Background.BackgroundFileItem item, UpDownProgressEventArgs e) { }

		/// <summary>
		/// 购买成功通知处理
		/// </summary>
		public virtual void PaySuccessOperate() { }

		private bool isFirst = true;
		/// <summary>
		/// OnReLoaded runs on every view-ready after the first, and its task is not
		/// awaited.
		/// </summary>
		protected override void OnViewReady(object view)
		{
			if (!isFirst)
				OnReLoaded();
			// Cleared at the first view-ready so only later view-ready calls count as reloads.
			isFirst = false;
		}
		protected override Task OnInitializeAsync(System.Threading.CancellationToken cancellationToken)
		{
			return OnInitialize();
		}
	}
}
