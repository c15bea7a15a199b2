/*
 * Carries one settable flag, ClearClips, which starts as false because nothing in the class sets
 * it to anything else.
 */
using System.Windows;

using Obratia.Soa.Vocabulary;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Application.Controls;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
	public class ClearUnwrittenClipsArgs
	{
		public ClearUnwrittenClipsArgs()
		{
		}

		public bool ClearClips
		{
			get;
			set;
		}
	}
}
