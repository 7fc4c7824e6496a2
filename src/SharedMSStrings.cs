/*
 * Holds string constants for the folders, data files, schema files, file extensions, registry keys
 * and paper sizes that make up the data folder layout. Writers and readers build the same paths
 * from this one place. Because these are const, each value is copied into every calling assembly
 * when it is compiled, so changing one needs every user rebuilt, or old and new builds disagree on
 * names.
 */
using System;

namespace Agilent.MassSpectrometry
{
	/// <summary>
	/// constant schema file names etc
	/// </summary>
	public sealed class SharedMSStrings
	{
		/// <summary>
		/// Folder names carry no separator; the writer joins them to the data file path with
		/// Path.DirectorySeparatorChar, as it does for AcqData.
		/// </summary>
		public const String AcqData_Dir = "AcqData";

		public const string Result_Dir = "Results";

		public const string Reprocessing_Dir = "Reprocessing";

		public const string MethodAcq_Dir = "MethodAcq";

		public const string MethodDA_Dir = "MethodDA";

		public const string AcqMethod_Dir = "AcqMethod";

		public const string DAMethod_Dir = "DaMethod";

		/// <summary>
		/// Each data file name sits beside the XSD schema name that describes it; all are bare file
		/// names with no folder part.
		/// </summary>
		public const string MSScan_BinaryFileName = "MSScan.bin";

		public const string MSScan_SchemaFileName = "MSScan.xsd";

		public const string MSProfile_DataFileName = "MSProfile.bin";

		public const string MSPeak_DataFileName = "MSPeak.bin";

		public const string MSCalibration_FileName = "MSMassCal.bin";

		public const string DefaultCalib_FileName = "DefaultMassCal.xml";

		public const string DefaultCalib_SchemaFileName = "DefaultMassCal.xsd";

		public const string MSTimeSegments_FileName = "MSTS.xml";

		public const string MSTimeSegments_SchemaFileName = "MSTS.xsd";

		public const string MSActualsDefinition_SchemaFileName = "MSActualDefs.xsd";

		public const string MSActualsDefinition_FileName = "MSActualDefs.xml";

		public const string MSPeriodicActuals_FileName = "MSPeriodicActuals.bin";

		public const string MSScanActuals_FileName = "MSScanActuals.bin";

		public const string MethodParamDefinition_SchemaFileName = "MethodParamDef.xsd";

		public const string MethodParamDefinition_FileName = "MethodParamDef.xml";

		public const string MethodParamChange_FileName = "MethodParamChange.bin";

		public const string Devices_SchemaFileName = "Devices.xsd";

		public const string Devices_FileName = "Devices.xml";

		/// <summary>
		/// The XSpecific pairs are kept apart from the MSScan and MSTS files of the same base name.
		/// </summary>
		public const String MSScan_XSpecific_SchemaFileName = "MSScan_XSpecific.xsd";

		public const String MSScan_XSpecific_FileName = "MSScan_XSpecific.bin";

		public const String MSTS_XSpecific_SchemaFileName = "MSTS_XSpecific.xsd";

		public const String MSTS_XSpecific_FileName = "MSTS_XSpecific.xml";

		public const string Method_LogName = "Method.log";

		public const string Worklist_FileName = "Worklist.xml";

		// can't use type defined in worklistdata as that is derived from common. Making an exception here and defining constants here in this case

		public const string Contents_SchemaFileName = "Contents.xsd";

		/// <summary>
		/// The writer opens this file with no sharing as a lock while it rewrites time segments; a
		/// missing or busy file makes that open fail with an IOException and be retried.
		/// </summary>
		public const string Contents_FileName = "Contents.xml";

		public const string DeviceConfig_FileName = "device_config.xml";

		public const string Calibration_Masslist_SchemaFileName = "qtof_calibration_mass_list.xsd";

		public const string QTOF_Default_Calibration_Masslist_FileName = "qtof_default_calibration_mass_list.xml";

		public const String Qual_Dir = "Qual";

		public const String Quant_Dir = "Quant";

		public const String MetID_Dir = "MetID";
		/// <summary>
		/// Plain names with no folder or extension.
		/// </summary>
		public const String Letter_Paper_Size = "Letter";

		public const String A4_Paper_Size = "A4";


		//  New File extension for MassHunter Data Format
		public const String ChromDirectory_FileExtn = ".cd";

		/// <summary>
		/// Extensions include the leading dot, so they are appended to a base name with nothing
		/// between: Run1 plus ChromDirectory_FileExtn gives Run1.cd.
		/// </summary>
		public const String Chromatogram_FileExtn = ".cg";

		public const String SpecDirectory_FileExtn = ".sd";

		public const String Spectrum_FileExtn = ".sp";

		public const String MetlinDB_FileExtn = ".mtl";

		public const String Pcdl_FileExtn = ".cdb";

		/// <summary>
		/// This key sets up the key in the registry to allow customer to define their own location that is different from the location describe in the InstallHome_RegKeyName key.
		/// </summary>
		public const String CustomerHome_RegKeyName = "CustomerHome";

		/// <summary>
		/// The location in the registry from where to get the CustomerHome value.  This is under the HKLM hive.
		/// </summary>
		public const String CustomerHome_Location = @"SOFTWARE\Agilent\MassHunter";

		/// <summary>
		/// The location in the registry from where to get the CustomerHome value.  This is under the HKLM hive.
		/// </summary>
		public const String CustomerHome_Location_64 = @"SOFTWARE\Wow6432Node\Agilent\MassHunter";

		/// <summary>
		/// This key sets up the key in the registry to allow customer to define their own location that is different from the location describe in the CustomerHome but identical to Home key.
		/// </summary>
		public const String InstallHome_RegKeyName = "Home";


		/// <summary>
		/// The location in the registry from where to get the Install Home value.  This is under the HKLM hive.
		/// </summary>
		public const String InstallHome_Location = @"SOFTWARE\Agilent\MassHunter\Workstation";

		/// <summary>
		/// The location where the QToF mass lists are installed.
		/// </summary>
		public const String QTOF_MassLists_InstallLocation = @"Tune\QTOF\MassLists";

		// General directory names
		public const String Acquisition_DirName = @"Acquisition";

		/// <summary>
		/// Relative names with no separator, to be joined below a base folder.
		/// </summary>
		public const String ReportTemplates_DirName = @"Report Templates";

		public const String ReportOutput_DirName = @"Report Output";

		public const String Methods_Dir = @"Methods";

		/// <summary>
		/// A private constructor on a sealed class keeps the type from being created or extended,
		/// so it serves only as a holder for constants.
		/// </summary>
		private SharedMSStrings()
		{
		}
	}
}
