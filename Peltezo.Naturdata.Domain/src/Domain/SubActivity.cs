/*
 * Models a sub-activity holding six typed reg lists (species, code, nature-type, numeric, text,
 * 16-point species) and a list of BSACS values, all filled from a SubActivityStructure. Every reg
 * is matched by RegDefinitionIdentifier against the definitions of the
 * SubActivityDefinitionStructure passed in at construction. A reg with no matching definition is
 * dropped without error, and numeric and text regs get range and length checks. Internal overloads
 * build entities from structures and hand them to the entity overloads, so both paths share the
 * checks. AssignRegs clears and rebuilds every reg list, so construction and ChangeRegs replace
 * rather than merge.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Peltezo.Naturdata.Domain.DomainEvents;
using Peltezo.Naturdata.Domain.Exceptions;

namespace Peltezo.Naturdata.Domain.Domain
{
    /// <summary>
    /// This class represent the "SubAktivitet" aggregation.
    /// The SubAktivitet aggregation consists of the SubAktivitet aggregate root, and of other entities and value objects.
    /// </summary>
    public class SubActivity : Entity<Guid>
    {
        #region Members

        /// <summary>
        /// RegDefinitionStructures for this particular SubActivity.
        /// So the lists of regs, which belong to this SubActivity, can be validated.
        /// </summary>
        private readonly SubActivityDefinitionStructure _subActivityDefinitionStructure;
        /// <summary>
        /// Each reg kind has its own list. All are created empty in the constructor and are cleared
        /// and refilled by AssignRegs.
        /// </summary>
        private readonly List<SpeciesReg> _speciesRegs;
        private readonly List<CodeReg> _codeRegs;
        private readonly List<NatTypReg> _natTypRegs;
        private readonly List<NumReg> _numRegs;
        private readonly List<TextReg> _textRegs;
        private readonly List<Species16PointsReg> _species16PointsRegs;
        /// <summary>
        /// Filled only by AssignBSACSs, which only the constructor calls; ChangeRegs leaves these
        /// values as they are.
        /// </summary>
        private readonly List<SubActivityBSACS> _bsacss;

        #endregion

        #region Domain Properties

        public int Identifier { get; private set; }

        public string Name { get; private set; }

        public string NoteText { get; private set; }

        public int SubActivityDefinitionIdentifier { get; private set; }

        public int Order { get; set; }

        public int ActivityId { get; private set; }
        public Guid LocalActivityId { get; private set; }

        public bool IsIgnoreLocationRequired { get; private set; }

        public SubActivityDefinitionStructure SubActivityDefinitionStructure
        {
            get { return _subActivityDefinitionStructure; }
        }

        /// <summary>
        /// Not taken from the structure in the constructor, so a new SubActivity starts with false.
        /// </summary>
        public bool CompletionIndicator { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// For Constructing MUST be internal, so that EF can construct too, so it is decoupled from domain but can still create domain afterwards.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="subActivityStructure"> </param>
        /// <param name="activity"></param>
        internal SubActivity(
            Guid id,
            SubActivityStructure subActivityStructure,
            Activity activity,
            SubActivityDefinitionStructure subActivityDefinitionStructure)
            : base(id)
        {
            if (id == Guid.Empty) throw new ArgumentException("Empty guid is not valid for an entity", "id");
            if (subActivityStructure == null) throw new ArgumentNullException("subActivityStructure");
            if (activity == null) throw new ArgumentNullException("activity");
            if (subActivityDefinitionStructure == null) throw new ArgumentNullException("subActivityDefinitionStructure");
            // The definition must belong to this structure: its Id has to equal
            // SubActivityDefinitionIdentifier, because every reg is later validated against this
            // definition's RegDefinitionStructures.
            if (subActivityDefinitionStructure.Id != subActivityStructure.SubActivityDefinitionIdentifier) throw new ArgumentException("Wrong subActivityDefinition");

            Identifier = subActivityStructure.Identifier;
            Name = subActivityStructure.Name;
            // The note is cut to at most 255 characters, the same as in ChangeNoteText.
            NoteText = TrimNoteText(subActivityStructure.NoteText);
            SubActivityDefinitionIdentifier = subActivityStructure.SubActivityDefinitionIdentifier;
            ActivityId = activity.Identifier;
            LocalActivityId = activity.Id;
            Order = subActivityStructure.Order;
            IsIgnoreLocationRequired = subActivityStructure.IsIgnoreLocationRequired;
            // The definition is stored before any reg is added, because GetRegDefinition reads it
            // for every reg AssignRegs adds.
            _subActivityDefinitionStructure = subActivityDefinitionStructure;

            // The lists must exist before AssignRegs and AssignBSACSs run, since both call Clear
            // on them before refilling.
            _speciesRegs = new List<SpeciesReg>();
            _codeRegs = new List<CodeReg>();
            _natTypRegs = new List<NatTypReg>();
            _numRegs = new List<NumReg>();
            _textRegs = new List<TextReg>();
            _species16PointsRegs = new List<Species16PointsReg>();
            _bsacss = new List<SubActivityBSACS>();
            AssignRegs(subActivityStructure);
            AssignBSACSs(subActivityStructure);
        }

        #endregion

        #region SubActivityBSACS

        public IEnumerable<SubActivityBSACS> BSACSs { get { return _bsacss; } }

        private void AssignBSACSs(SubActivityStructure subActivityStructure)
        {
            _bsacss.Clear();
            // Each BSACS structure becomes a new SubActivityBSACS with the same Id and copied
            // values, with no check against definitions. Unlike the reg lists in AssignRegs,
            // BSACSs is not null-checked, so a null list makes Select throw ArgumentNullException.
            var bsacss =
                subActivityStructure.BSACSs.Select(x => new SubActivityBSACS(x.Id)
                    {
                        Identifier = x.Identifier, // that is needed, so that there will be no duplicates
                        CalculatedAt = x.CalculatedAt,
                        SpeciesIndex = x.SpeciesIndex,
                        TotalSpecies = x.TotalSpecies,
                        ProblemSpecies = x.ProblemSpecies,
                        SensitiveSpecies = x.SensitiveSpecies,
                        HighlySensitiveSpecies = x.HighlySensitiveSpecies,
                        TotalIndicatorSpecies = x.TotalIndicatorSpecies
                    }).ToList();
            _bsacss.AddRange(bsacss);
        }

        #endregion

        #region SpeciesReg

        #region SpeciesReg Collection

        public IEnumerable<SpeciesReg> SpeciesRegs
        {
            get { return _speciesRegs; }
        }

        /// <summary>
        /// Checks run in this order: null, already present, definition lookup, single-reg rule,
        /// then add. If no definition has the reg's RegDefinitionIdentifier, the method returns
        /// without adding and without error.
        /// </summary>
        public void AddSpeciesReg(SpeciesReg speciesReg)
        {
            if (speciesReg == null) throw new ArgumentNullException("speciesReg");

            // An already-present reg throws InvalidOperationException before its definition is
            // looked up.
            if (_speciesRegs.Exists(sp => sp == speciesReg))
            {
                throw new InvalidOperationException("The input Reg already exists in this sub activity");
            }

            var regDef = GetRegDefinition(speciesReg.RegDefinitionIdentifier);

            if (regDef == null)
                return;

            // Throws DomainEntityStateValidationException when the definition disallows multiples
            // and the list already holds a reg for the same definition.
            ValidateSingleReg(regDef, _speciesRegs);

            _speciesRegs.Add(speciesReg);
        }

        #region Internal

        /// <summary>
        /// Builds the entity with this sub-activity as owner, then runs it through the entity
        /// overload so the same checks apply. The entity is built even if its definition is later
        /// not found.
        /// </summary>
        internal void AddSpeciesReg(SpeciesRegStructure speciesRegStructure)
        {
            if (speciesRegStructure == null) throw new ArgumentNullException("speciesRegStructure");

            var speciesReg = new SpeciesReg(speciesRegStructure.Id.ThisOrNew(), speciesRegStructure, this);

            AddSpeciesReg(speciesReg);
        }

        #endregion

        #endregion

        public void RemoveSpeciesReg(SpeciesRegStructure speciesRegStructure)
        {
            if (speciesRegStructure == null) throw new ArgumentNullException("speciesRegStructure");
        }

        #endregion

        #region CodeReg

        #region CodeReg Collection

        public IEnumerable<CodeReg> CodeRegs
        {
            get { return _codeRegs; }
        }

        #region Internal

        internal void AddCodeReg(CodeRegStructure codeRegStructure)
        {
            if (codeRegStructure == null) throw new ArgumentNullException("codeRegStructure");

            var codeReg = new CodeReg(codeRegStructure.Id.ThisOrNew(), codeRegStructure, this);

            AddCodeReg(codeReg);
        }

        #endregion

        /// <summary>
        /// Uses the same order as AddSpeciesReg: a duplicate throws InvalidOperationException, an
        /// unknown definition returns silently, and the single-reg rule may throw.
        /// </summary>
        public void AddCodeReg(CodeReg codeReg)
        {
            if (codeReg == null) throw new ArgumentNullException("codeReg");

            if (_codeRegs.Exists(cr => cr == codeReg))
            {
                throw new InvalidOperationException("The input Reg already exists in this sub activity");
            }

            var regDef = GetRegDefinition(codeReg.RegDefinitionIdentifier);

            if (regDef == null)
                return;

            ValidateSingleReg(regDef, _codeRegs);

            _codeRegs.Add(codeReg);
        }

        #endregion

        public void RemoveCodeReg(CodeRegStructure codeRegStructure)
        {
        }

        #endregion

        #region NatTypReg

        #region NatTypReg Collection

        public IEnumerable<NatTypReg> NatTypRegs
        {
            get { return _natTypRegs; }
        }

        #region Internal

        internal void AddNatTypReg(NatTypRegStructure natTypRegStructure)
        {
            if (natTypRegStructure == null) throw new ArgumentNullException("natTypRegStructure");

            var natTypReg = new NatTypReg(natTypRegStructure.Id.ThisOrNew(), natTypRegStructure, this);

            AddNatTypReg(natTypReg);
        }

        #endregion

        /// <summary>
        /// Unlike the other entity overloads, this one is internal, so from outside the assembly
        /// nature-type regs can only arrive through a SubActivityStructure.
        /// </summary>
        internal void AddNatTypReg(NatTypReg natTypReg)
        {
            if (natTypReg == null) throw new ArgumentNullException("natTypReg");

            if (_natTypRegs.Exists(ntr => ntr == natTypReg))
            {
                throw new InvalidOperationException("The input Reg already exists in this sub activity");
            }

            var regDef = GetRegDefinition(natTypReg.RegDefinitionIdentifier);

            if (regDef == null)
                return;

            ValidateSingleReg(regDef, _natTypRegs);

            _natTypRegs.Add(natTypReg);
        }

        #endregion

        public void RemoveNatTypReg(NatTypRegStructure natTypRegStructure)
        {
        }

        #endregion

        #region NumReg

        #region NumReg Collection

        public IEnumerable<NumReg> NumRegs
        {
            get { return _numRegs; }
        }

        #region Internal

        /// <summary>
        /// The definition is looked up before building, because the NumReg constructor takes it. An
        /// unknown definition returns before any entity is created, and the entity overload then
        /// looks the definition up again.
        /// </summary>
        internal void AddNumReg(NumRegStructure numRegStructure)
        {
            if (numRegStructure == null) throw new ArgumentNullException("numRegStructure");
            var regDef = GetRegDefinition(numRegStructure.RegDefinitionIdentifier);

            if (regDef == null)
                return;

            var numReg = new NumReg(numRegStructure.Id.ThisOrNew(), numRegStructure, this, regDef);
            AddNumReg(numReg);
        }

        #endregion

        public void AddNumReg(NumReg numReg)
        {
            if (numReg == null) throw new ArgumentNullException("numReg");

            // Unlike the other reg kinds, a duplicate numeric reg throws
            // DomainEntityStateValidationException rather than InvalidOperationException.
            if (_numRegs.Exists(nr => nr == numReg))
            {
                throw new DomainEntityStateValidationException("The input Reg already exists in this sub activity");
            }

            var regDef = GetRegDefinition(numReg.RegDefinitionIdentifier);

            if (regDef == null)
                return;

            ValidateSingleReg(regDef, _numRegs);

            // A bound of 0 means no bound on that side, and values equal to a bound pass. Example:
            // with MinMeasure 0 and MaxMeasure 10, a value of 12 fails the max test and throws,
            // while -5 passes because the min test is skipped; with MinMeasure 2, a value of 1
            // throws. This check runs after the single-reg rule.
            if ((!(regDef.MinMeasure.Equals(0D)) && (numReg.ValueProposition < regDef.MinMeasure))
                || (!(regDef.MaxMeasure.Equals(0D)) && (numReg.ValueProposition > regDef.MaxMeasure)))
            {
                throw new DomainEntityStateValidationException("Value of a numreg must fall into a min and max range.");
            }

            _numRegs.Add(numReg);
        }

        #endregion

        public void RemoveNumReg(NumRegStructure numRegStructure)
        {
        }

        #endregion

        #region TextReg

        #region TextReg Collection

        public IEnumerable<TextReg> TextRegs
        {
            get { return _textRegs; }
        }

        #region Internal

        /// <summary>
        /// Like AddNumReg, this looks up the definition first because the TextReg constructor takes
        /// it, so unknown definitions create no entity.
        /// </summary>
        internal void AddTextReg(TextRegStructure textRegStructure)
        {
            if (textRegStructure == null) throw new ArgumentNullException("textRegStructure");
            var regDef = GetRegDefinition(textRegStructure.RegDefinitionIdentifier);

            if (regDef == null)
                return;

            var textReg = new TextReg(textRegStructure.Id.ThisOrNew(), textRegStructure, this, regDef);
            AddTextReg(textReg);
        }

        #endregion

        public void AddTextReg(TextReg textReg)
        {
            if (textReg == null) throw new ArgumentNullException("textReg");

            if (_textRegs.Exists(tr => tr == textReg))
            {
                throw new InvalidOperationException("The input Reg already exists in this sub activity");
            }

            var regDef = GetRegDefinition(textReg.RegDefinitionIdentifier);

            if (regDef == null)
                return;

            ValidateSingleReg(regDef, _textRegs);

            // Null or empty text is allowed. Text of 2000 characters passes and 2001 throws. The
            // TextReg constructor has already turned null into string.Empty.
            if (!String.IsNullOrEmpty(textReg.ValueText) && textReg.ValueText.Length > 2000)
            {
                throw new DomainEntityStateValidationException("Text length of a TextReg must not be greater than 2000");
            }

            _textRegs.Add(textReg);
        }

        #endregion

        public void RemoveTextReg(TextRegStructure textRegStructure)
        {
        }

        #endregion

        #region Species16PointsReg

        #region Species16PointsReg Collection

        public IEnumerable<Species16PointsReg> Species16PointsRegs
        {
            get { return _species16PointsRegs; }
        }

        /// <summary>
        /// This overload does not call ValidateSingleReg, so several 16-point regs for a definition
        /// without MultiIndicator are all accepted. Duplicates and unknown definitions are handled
        /// as in the other Add methods.
        /// </summary>
        public void AddSpecies16PointsReg(Species16PointsReg speciesReg)
        {
            if (speciesReg == null) throw new ArgumentNullException("speciesReg");

            if (_species16PointsRegs.Exists(sp => sp == speciesReg))
            {
                throw new InvalidOperationException("The input Reg already exists in this sub activity");
            }

            var regDef = GetRegDefinition(speciesReg.RegDefinitionIdentifier);

            if (regDef == null)
                return;

            _species16PointsRegs.Add(speciesReg);
        }

        #region Internal

        internal void AddSpecies16PointsReg(Species16PointsRegStructure speciesRegStructure)
        {
            if (speciesRegStructure == null) throw new ArgumentNullException("speciesRegStructure");

            var speciesReg = new Species16PointsReg(speciesRegStructure.Id.ThisOrNew(), speciesRegStructure, this);

            AddSpecies16PointsReg(speciesReg);
        }

        #endregion

        #endregion

        public void RemoveSpecies16PointsReg(SpeciesRegStructure speciesRegStructure)
        {
            if (speciesRegStructure == null) throw new ArgumentNullException("speciesRegStructure");
        }

        #endregion

        #region Location

        //passing null (location) is ok, means activity has no location (location deleted)
        public void SetLocation(Location.Location location)
        {
            Location = location;
        }

        /// <summary>
        /// Set only through SetLocation and not filled by the constructor, so a new SubActivity has
        /// no location until SetLocation is called.
        /// </summary>
        public Location.Location Location { get; private set; }

        /// <summary>
        /// Both location identifiers return null while no location is set. Otherwise they return
        /// the location's numeric Identifier or its Guid Id respectively.
        /// </summary>
        public int? LocationIdentifier
        {
            get
            {
                if (Location == null)
                    return null;

                return Location.Identifier;
            }
        }

        public Guid? LocalLocationIdentifier
        {
            get
            {
                if (Location == null)
                    return null;

                return Location.Id;
            }
        }

        #endregion

        #region Equals / GetHashCode

        public override bool Equals(object obj)
        {
            // Only other's Identifier is tested for 0. Two sub-activities with Identifier 7 are
            // equal even as different objects. If this one has 0 and other has 7, the result is
            // false without reaching the reference comparison.
            var other = obj as SubActivity;

            // If possible, equality is decided by Id comparison
            if (other != null && other.Identifier != 0)
                return Identifier == other.Identifier;

            // Otherwise fallback to reference comparison
            return base.Equals(obj);
        }

        /// <summary>
        /// Kept in step with Equals: sub-activities with the same non-zero Identifier hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            // If possible, Id is used as the hashcode
            if (Identifier != 0)
                return Identifier.GetHashCode();

            // Otherwise fallback to reference based hashcode
            return base.GetHashCode();
        }

        #endregion

        public void ChangeNoteText(string noteText)
        {
            NoteText = TrimNoteText(noteText);
        }

        public void ChangeIgnoreLocationRequired(bool isIgnoreLocationRequired)
        {
            IsIgnoreLocationRequired = isIgnoreLocationRequired;
        }

        /// <summary>
        /// Replaces all six reg lists from the structure. BSACSs, name, note and the other
        /// properties stay as they are, and regs with unknown definitions are again dropped
        /// silently.
        /// </summary>
        public void ChangeRegs(SubActivityStructure subActivityStructure)
        {
            if (subActivityStructure == null) throw new ArgumentNullException("subActivityStructure");

            AssignRegs(subActivityStructure);
        }

        private void PropagateServerValuesForRegs(params IEnumerable<RegEntity>[] regEntityLists)
        {
            //flattening the input list
            foreach (var regEntity in regEntityLists.SelectMany(regEntities => regEntities))
                regEntity.AcquireValuesFromServer(this);
        }

        #region Assign Regs

        /// <summary>
        /// Each list is cleared and then refilled only when its structure list is non-null, so a
        /// null list leaves that kind empty. Lists are processed as code, nature-type, species,
        /// text, numeric, then 16-point. An exception from any Add stops the rebuild part way:
        /// lists already processed hold their new content, and later ones still hold their old
        /// regs.
        /// </summary>
        private void AssignRegs(SubActivityStructure subActivityStructure)
        {
            _codeRegs.Clear();
            if (subActivityStructure.CodeRegStructures != null)
                subActivityStructure.CodeRegStructures.ForEach(AddCodeReg);
            _natTypRegs.Clear();
            if (subActivityStructure.NatTypeRegStructures != null)
                subActivityStructure.NatTypeRegStructures.ForEach(AddNatTypReg);
            _speciesRegs.Clear();
            if (subActivityStructure.SpeciesRegStructures != null)
                subActivityStructure.SpeciesRegStructures.ForEach(AddSpeciesReg);
            _textRegs.Clear();
            if (subActivityStructure.TextRegStructures != null)
                subActivityStructure.TextRegStructures.ForEach(AddTextReg);
            _numRegs.Clear();
            if (subActivityStructure.NumRegStructures != null)
                subActivityStructure.NumRegStructures.ForEach(AddNumReg);
            _species16PointsRegs.Clear();
            if (subActivityStructure.Species16PointsRegStructures != null)
                subActivityStructure.Species16PointsRegStructures.ForEach(AddSpecies16PointsReg);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Runs before the new reg is added, so filteredList holds only regs already present. With
        /// MultiIndicator false, any existing reg for the same definition identifier throws, and
        /// the message names the definition, the sub-activity and the existing reg identifiers.
        /// With MultiIndicator true, nothing is rejected.
        /// </summary>
        private static void ValidateSingleReg(RegDefinitionStructure regDef, IEnumerable<RegEntity> regEntities)
        {
            var filteredList =
                regEntities.Where(r => r.RegDefinitionIdentifier == regDef.Identifier).ToList();

            if (!regDef.MultiIndicator && filteredList.Count > 0)
            {
                throw new DomainEntityStateValidationException
                    ("Cannot have multiple regs of reg type: " + regDef.Name
                    + "; SubActivityId: " + filteredList[0].SubActivityId
                    + "; RegIdentifiers: " + string.Join(",", filteredList.Select(x => x.RegIdentifier)));
            }
        }

        /// <summary>
        /// Returns the first matching definition or null. Every Add method treats null as "skip
        /// this reg" rather than as an error.
        /// </summary>
        private RegDefinitionStructure GetRegDefinition(int regDefId)
        {
            return _subActivityDefinitionStructure.RegDefinitionStructures.FirstOrDefault(def => regDefId == def.Identifier);
        }

        /// <summary>
        /// Cuts a note to at most 255 characters. A 300-character note keeps its first 255. A
        /// 255-character note goes through Substring and comes back whole. Shorter notes and null
        /// are returned as they are.
        /// </summary>
        private static string TrimNoteText(string noteText)
        {
            if (noteText == null)
                return null;

            const int maxAllowedLength = 255;
            if (noteText.Length < maxAllowedLength)
                return noteText;

            return noteText.Substring(0, maxAllowedLength);
        }

        #endregion
    }
}
