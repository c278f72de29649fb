using System.Drawing;
using System.Resources;

namespace PeltaLin.Client.Properties
{
	/// <summary>
	/// 强类型资源类（Resource.resx）
	/// </summary>
	internal class Resource
	{
		private static readonly ResourceManager resourceManager = new ResourceManager("PeltaLin.Client.Properties.Resource", typeof(Resource).Assembly);

		internal static Icon peltalin
		{
			get
			{
				return (Icon)resourceManager.GetObject("peltalin");
			}
		}
	}
}
