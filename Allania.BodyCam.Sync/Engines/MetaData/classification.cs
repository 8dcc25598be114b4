/*
 * Lists incident types as named constants with no explicit values. Members are numbered from zero
 * in declaration order, so Category is 0 and Arson is 1. Inserting or reordering members changes
 * the numbers of all later ones. Because Category is first, it is the default value of any unset
 * field of this type.
 */
namespace Allania.BodyCam.Sync.Engines.MetaData
{
    public enum classification
    {
        Category,
        Arson,
        AutoBurglary,
        AutoTheft,
        Battery,
        BrandishingaWeapon,
        Burglary,
        ChildAbuse,
        DomesticViolence,
        FamilyDisturbance,
        FelonyDUIWithInjuries,
        Forgery,
        GrandTheft,
        HitandRunPropertyDamageOnly,
        HitandRunWithInjuries,
        HomicideManslaughter,
        IdentityTheft,
        MajorInjuryAccident,
        MinorInjuryAccident,
        MisdemeanorDUINoinjuries,
        MissingPerson,
        NoninjuryAccident,
        ParoleViolation,
        PettyTheft,
        PossessionofCocaineforSale,
        PossessionofControlledSubstance,
        PossessionofDrugParaphernalia,
        ProbationViolation,
        Prostitution,
        PublicIntoxication,
        Rape,
        Robbery,
        Runawayorbeyondparentalcontrol,
        SellingFurnishingControlledSubstance,
        Shooting,
        SuicideAttemptedSuicide,
        SuspiciousCircumstances,
        SuspiciousPerson,
        ThreateningHarassingAnnoyingPhoneCalls,
        UnlawfultoDriveUnlessLicensed,
        Vandalism,
        VandalismtoaVehicle,
        WelfareCheck
    }
}
