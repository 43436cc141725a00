/*
 * Sets up Caliburn.Micro on an Autofac container and answers the framework's IoC.Get, GetAll and
 * BuildUp calls from it. The constructor's Initialize call runs Configure. Configure registers
 * framework services, view models, views and table mappings, builds the container, then adds
 * message-binder values and creates the database. OnStartup sets the FFmpeg folder, maps app
 * tables and opens the main or prepare view depending on a stored auto-login row. The lookup
 * overrides read the container field, so they work only after Configure has built it.
 */
using ValdaTor.ViewModels;
using RenraVex.Tables;
using RalletraControl.DataBase;
using System.Collections.Generic;
using QuaroDor;
using System;
using RaldaVel;
using Caliburn.Micro;
using System.Reflection;
using Autofac;
using RenraVex;

using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using RalletraControl.Service;
using Unosquare.FFME;
using System.Windows;
using System.Windows.Threading;
using ValdaTor.Views;
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using System.IO;

namespace ValdaTor
{
	/// <summary>
	/// App.xaml 的交互逻辑
	/// </summary>
	public partial class App : Application
	{
	}

	/// <summary>
	/// 初始化Caliburn.Micro
	/// </summary>
	public class Bootstrapper : BootstrapperBase
	{
		/// <summary>
		/// Assigned only by builder.Build() in Configure; until then GetAllInstances returns null
		/// and BuildUp does nothing.
		/// </summary>
		private Autofac.IContainer container;
		private readonly ContainerBuilder builder;

		public Bootstrapper()
				: base(useApplication: true)
		{
			// The builder must exist before Initialize, because Initialize runs Configure, which
			// fills this builder.
			builder = new ContainerBuilder();
			Initialize();
		}

		protected override void Configure()
		{

			builder.RegisterType<WindowManager>().As<IWindowManager>().SingleInstance();

			builder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();

			//自身容器,方便Linq等方式进行注入解析实体
			builder.Register<Autofac.IContainer>((p) =>
			{
				// The lambda reads the field when resolved, not when registered, so it returns the
				// container that Build assigns below.
				return container;
			}).As<Autofac.IContainer>().SingleInstance();
			//view modle类型
			builder.RegisterAssemblyTypes(AssemblySource.Instance.ToArray())
				.Where(type => type.Name.EndsWith("ViewModel"))
				.Where(type => !string.IsNullOrWhiteSpace(type.Namespace) && type.Namespace.EndsWith("ViewModels"))
				.Where(type => type.GetInterfaces().Contains(typeof(INotifyPropertyChanged)))
				.AsSelf()
				.InstancePerDependency();
			//View类型
			builder.RegisterAssemblyTypes(AssemblySource.Instance.ToArray())
				.Where(type => type.Name.EndsWith("View"))
				.Where(type => !string.IsNullOrWhiteSpace(type.Namespace) && type.Namespace.EndsWith("Views"))
				.AsSelf()
				.InstancePerDependency();
			//Table类型
			builder.RegisterAssemblyTypes(typeof(IAppTableMapping).GetTypeInfo().Assembly)
				.Where(type => type.Name.EndsWith("Table"))
				.Where(type => type.GetInterfaces().Contains(typeof(IAppTableMapping)))
				.AsImplementedInterfaces().AsSelf()
				.InstancePerDependency();
			// Tables are registered as themselves and as their interfaces, which lets OnStartup
			// collect all app tables through IoC.GetAll<IAppTableMapping>.
			builder.RegisterAssemblyTypes(typeof(IUserTableMapping).GetTypeInfo().Assembly)
				.Where(type => type.Name.EndsWith("Table"))
				.Where(type => type.GetInterfaces().Contains(typeof(IUserTableMapping)))
				.AsImplementedInterfaces().AsSelf()
				.InstancePerDependency();
			// Registrations added after this call would not be part of the container.
			container = builder.Build();//构建ioc容器

			//view自定义配置pro事件绑定
			AddCustomActions();
			//创建db
			CreateDB();
		}

		protected override async void OnStartup(object sender, StartupEventArgs e)
		{
            // Set before any view opens, so media playback can find the FFmpeg libraries under the
            // program folder.
            Library.FFmpegDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg");
            //table 映射
            await AppDBContext.Instance.InitTableMapping(IoC.GetAll<IAppTableMapping>());
            var activity = await AppDBContext.Instance.GetEntityByWhere<AppConfigTable>(p => p.IsActivate && p.IsAutoLogin);
            // A null row or a UserId of 0 makes this false, so the prepare view opens; a row with
            // UserId 5 stores 5 and opens the main view.
            if (activity?.UserId > 0)
            {
                AppConfigDataInfo.UserId = activity.UserId;
                await DisplayRootViewFor<MainViewModel>();
            }
            else
            {
                await DisplayRootViewFor<PrepareViewModel>();
            }
        }

		protected override void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			try
			{
				// Marking the exception handled keeps the application running after an unhandled
				// exception on the UI thread; the error is appended to error.log in the program folder.
				e.Handled = true;
				var err = e.Exception.ToString();
				err = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}\n{err}";
				File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "error.log"), err + Environment.NewLine);
			}
			catch (Exception)
			{

			}
		}

		protected override object GetInstance(Type service, string key)
		{
			try
			{
				// An empty key resolves by type alone; a key resolves a named registration,
				// finding its service type first when none is given.
				if (string.IsNullOrEmpty(key))
				{
					//这行是 resolve key的关键代码
					if (container.TryResolve(service, out var instance))
						return instance;
				}
				else
				{
					//这里是根据 view的class name，从容器中查询对应的viewmodel的类型
					if (service == null)
					{
						// Takes the first keyed service whose key equals the requested string and
						// uses its ServiceType for the named lookup.
						var type = container.ComponentRegistry.Registrations.Concat(container.ComponentRegistry.Registrations).SelectMany(
							x => x.Services.OfType<Autofac.Core.KeyedService>().Where(y => y.ServiceKey as string == key)).FirstOrDefault();
						if (type == null)
						{
							// Caught below, so the caller sees the general exception at the end
							// instead.
							throw new Autofac.Core.DependencyResolutionException($"Unable to locate a service type for key {key}");
						}
						service = type.ServiceType;
					}
					//这行是 resolve key的关键代码
					if (container.TryResolveNamed(key, service, out var instance))
						return instance;
				}
			}
			catch (Exception)
			{
				// Any resolve error is swallowed here, pausing an attached debugger, and the
				// method then throws a general exception naming the service or key.
				if (Debugger.IsAttached)
				{
					Debugger.Break();
				}
			}
			throw new Exception("Could not locate any instances of service " + (service?.Name ?? key) + ".");
		}

		protected override IEnumerable<object> GetAllInstances(Type service)
		{
			// Resolving IEnumerable<service> makes Autofac return every registration of that
			// service, or an empty sequence if there are none.
			return container?.Resolve(typeof(IEnumerable<>).MakeGenericType(service)) as IEnumerable<object>;
		}

		protected override void BuildUp(object instance)
		{
			// Fills the settable properties of an object created outside the container.
			container?.InjectProperties(instance);
		}

		/// <summary>
		/// 尝试自定义选择item index 
		/// </summary>
		private void AddCustomActions()
		{
			//添加行为节点绑定
			MessageBinder.SpecialValues.Add("$selectedindex", c =>
			{
				// Returns null for any source that is not a Selector.
				if (c.Source is Selector selector)
					return selector.SelectedIndex;
				return null;
			});
			// The 0-based index of the topic clicked in a test result, whose TopicNo counts from 1.
			MessageBinder.SpecialValues.Add("$topicindex", c => new SolnoroBaseEventArgs { IntValue = ((c.Source.DataContext as TestingTopicResultInfo)?.TopicNo ?? 0) - 1 });
		}


		/// <summary>
		/// 创建数据库
		/// </summary>
		private void CreateDB()
		{
			// Runs inside Configure, before OnStartup reads AppConfigTable.
			AppDBContext.Instance.CreateDataBase("NorvoZaApp");
		}
	}
}
