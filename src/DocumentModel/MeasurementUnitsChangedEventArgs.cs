/*
 * Event arguments for a change of diagram units, carrying the units that were in effect before the
 * change.
 */
using System;


namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal class MeasurementUnitsChangedEventArgs : EventArgs
	{
		private DiagramUnits _OldUnits;

		public MeasurementUnitsChangedEventArgs(DiagramUnits oldUnits)
		{
			_OldUnits = oldUnits;
		}

		public DiagramUnits OldUnits
		{
			get{return _OldUnits;}
		}
		
	}
}
