/*
 * Plain enums shared by the file readers: file and equipment kinds, signature check outcomes, card
 * slot and driving states, activity and record kinds, and generations. Most rely on implicit
 * numbering from 0 or from an explicit first value, so reordering or inserting a member shifts
 * every later value. Same-named members in different enums carry different numbers. For example,
 * EquipmentType.ControlCard is 3 while Types.ControlCard is 4, so casting through int from one
 * enum to the other does not keep the name.
 */
using System;

namespace Valnenix.Files
{
    public enum Types
    {
        /// <summary>
        /// Implicit values run from Unknown = 0 up to vTachDriverKey = 6. Values 7 and 8 are left
        /// unnamed, so a type value of 7 or 8 casts to a Types value with no name.
        /// </summary>
        Unknown,
        DriverCard,
        WorkshopCard,
        VehicleUnit,
        ControlCard,
        CompanyCard,
        vTachDriverKey,

        // File types as a download device stores them (the low 4 bits of its type byte)
        // DirectoryListItem reads a vehicle unit file's header (registration, TREPs) under WorkshopCardApplication
        DriversCardApplication = DriverCard,
        /// <summary>
        /// Each alias takes the numeric value of the member it names, so WorkshopCardApplication
        /// equals VehicleUnit (3) and cannot be told apart from it at run time. A switch cannot
        /// list both as separate cases.
        /// </summary>
        WorkshopCardApplication = VehicleUnit,
        CompanyCardApplication = CompanyCard,
        C1B = DriverCard,
        V1B = VehicleUnit,
        DownloadedCardFile = DriverCard,
        DownloadedManufacturingFile = VehicleUnit,
        /// <summary>
        /// Explicit values 9 to 15 fill the rest of the 4-bit range, ending at Firmware = 15.
        /// </summary>
        SensorDownloadCab = 9,
        SensorDownloadTachograph = 10,
        SensorDownloadTaccsChine = 11,
        TachographGen2_EventlogSecondGeneration = 12,
        Ctp = 13,
        PortableMotionSensor = 14,
        Firmware = 15
    }

    public enum VerifyResult
    {
        /// <summary>
        /// Unsigned is 0, so an unset VerifyResult reads as Unsigned rather than Error.
        /// </summary>
        Unsigned,
        Error,
        Failed,
        Success
    }

    public enum InsertedCardType
    {
        None,
        DriverCard,
        WorkshopCard,
        ControlCard,
        CompanyCard
    }

    public enum Activity
    {
        Rest,
        Available,
        Work,
        Drive,
    }

    public enum ManualInput
    {
        NoEntry,
        ManualEntries
    }

    public enum CardStatus
    {
        Inserted,
        NotInserted
    }

    public enum Slot
    {
        Driver,
        CoDriver
    }

    public enum DrivingStatus
    {
        Single,
        Crew,
        Unknown,
        Known
    }

    public enum CompanyActivityType
    {
        /// <summary>
        /// Starts at 1, so default(CompanyActivityType) is 0 and matches no member. OperationType,
        /// SpecificConditionType and VDOBrakingEventRecordType do the same.
        /// </summary>
        CardDownloading = 1,
        VUDownloading,
        VULockIn,
        VULockOut
    }

    public enum OperationType
    {
        LoadOperation = 1,
        UnloadOperation,
        SimultaneousLoadUnloadOperation
    }

    public enum PositionAuthenticationStatus
    {
        NotAuthenticated,
        Authenticated
    }

    public enum CalibrationPurpose
    {
        Reserved,
        Activation,
        FirstInstallation,
        Installation,
        PeriodicInspection,
        VRNEntryByCompany,
        TimeAdjustment
    }

    public enum SpecificConditionType
    {
        OutOfScopeBegin = 1,
        OutOfScopeEnd,
        FerryTrainCrossingBegin,
        FerryTrainCrossingEnd
    }

    public enum LoadType
    {
        Undefined,
        Goods,
        Passengers
    }

    public enum VUAbility
    {
        Generation1Supported,
        Generation1NotSupported
    }

    public enum EquipmentType
    {
        Reserved = 0,
        DriverCard,
        WorkshopCard,
        ControlCard,
        CompanyCard,
        ManufacturingCard,
        VehicleUnit,
        MotionSensor,
        GNSSFacility,
        RemoteCommunicationModule,
        ITSInterfaceModule,
        Plaque,
        M1N1Adapter,
        EuropeanRootCA,
        MemberStateCA,
        ExternalGNSSConnection,
        /// <summary>
        /// After the implicit run to ExternalGNSSConnection = 15, the remaining values are set
        /// explicitly. vTachDriverKey here is 0xAA (170), unlike Types.vTachDriverKey, which is 6.
        /// </summary>
        Unused = 16,
        DriverCardSign = 17,
        WorkshopCardSign = 18,
        VehicleUnitSign = 19,
        vTachDriverKey = 0xAA
    }

    public enum Generation
    {
        Reserved = 0,
        Generation1 = 1,
        Generation2 = 2
    }

    public enum RecordType
    {
        Unknown,
        ActivityChangeInfo,
        CardSlotsStatus,
        CurrentDateTime,
        MemberStateCertificate,
        OdometerValueMidnight,
        DateOfDayDownloaded,
        SensorPaired,
        Signature,
        SpecificConditionRecord,
        VehicleIdentificationNumber,
        VehicleRegistrationNumber,
        VuCalibrationRecord,
        VuCardIWRecord,
        VuCardRecord,
        VuCertificate,
        VuCompanyLocksRecord,
        VuControlActivityRecord,
        VuDetailedSpeedBlock,
        VuDownloadablePeriod,
        VuDownloadActivityData,
        VuEventRecord,
        VuGNSSADRecord,
        VuITSConsentRecord,
        VuFaultRecord,
        VuIdentification,
        VuOverSpeedingControlData,
        VuOverSpeedingEventRecord,
        VuPlaceDailyWorkPeriodRecord,
        VuTimeAdjustmentGNSSRecord,
        VuTimeAdjustmentRecord,
        VuPowerSupplyInterruptionRecord,
        SensorPairedRecord,
        SensorExternalGNSSCoupledRecord,
        VuBorderCrossingRecord,
        VuLoadUnloadRecord,
        VehicleRegistrationIdentification
    }

    public enum VDOBrakingEventRecordType
    {
        LargeDeceleration = 1,
        VehicleMotionless
    }
}
