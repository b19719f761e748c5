/*
 * Carries a single document path, set once in the constructor and read-only afterwards.
 */
using prirotra.DotNet;
using System.Security.Principal;
using Ralvirix.Environment;
using Ralvirix.EasyModel.Models;
using Prism.Events;
using Prism.Ioc;

namespace Ralvirix.EasyModel.Services
{
	public class OrderRequestActionInfo
	{
		public OrderRequestActionInfo(string documentPath)
		{
			DocumentPath = documentPath;
		}

		public string DocumentPath { get; }
	}
}
