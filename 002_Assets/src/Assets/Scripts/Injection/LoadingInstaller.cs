/*
 * Registers the loading scene's data and views in the project container, so scenes loaded later
 * can still inject the loading view, scene data, version data and the InternetConnection instance.
 */
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Views.UI.Loading;

namespace Assets.Scripts.Injection
{
	using Zenject;

	public class LoadingInstaller : MonoInstaller
	{
		public LoadingView LoadingView;
		public InternetConnection InternetConnection;

		public override void InstallBindings()
		{
			var projectContainer = Container.ParentContainers[0]; // Bind in ProjectContext.
			projectContainer.Bind<SceneData>().AsSingle();
			projectContainer.BindInstance(LoadingView).AsSingle();
			projectContainer.Bind<VersionData>().AsSingle();
			projectContainer.BindInstance(InternetConnection);
		}
	}
}
