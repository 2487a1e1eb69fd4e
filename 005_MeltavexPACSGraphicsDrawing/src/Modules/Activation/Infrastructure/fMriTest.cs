using Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure {
    /// <summary>
    /// Инкапсулирует информацию о выполненном исследовании совместно с датасетом.
    /// </summary>
    internal class fMriTest {

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="fMriTest"/>.
        /// </summary>
        /// <param name="name">Имя исследования.</param>
        /// <param name="description">Описание исследования.</param>
        /// <param name="activationProvider">Провайдер датасетов.</param>
        /// <param name="statisticProvider">Провайдер статистики.</param>
        public fMriTest( string name, string description, IActivationProvider activationProvider, IActivationStatisticProvider statisticProvider ) {
            // Both providers are required because Activations and ActivationStatistics call them
            // on every read. Checking here reports the problem at construction instead of at first
            // enumeration. Name and description are not checked.
            if(activationProvider == null) { throw new ArgumentNullException( "activationProvider" ); }
            if(statisticProvider == null) { throw new ArgumentNullException( "statisticProvider" ); }

            _statisticProvider = statisticProvider;
            _activationProvider = activationProvider;

            // Name is also the key passed to both providers when listing activations and
            // statistics. Its private setter keeps that key fixed after construction.
            Name = name;
            Description = description;
            // Both lists start empty rather than null, so callers can add to them directly.
            FunctionalGroups = new List<fMriFunctionalGroup>();
            // Activations and ActivationStatistics keep only items whose Structure.Name exactly
            // equals the Item2 of some region. The match is case-sensitive. While this list is
            // empty, both return nothing. The filters run lazily, so regions added before
            // enumeration are taken into account.
            Regions = new List<Tuple<FunctionalGroup, String>>();
        }

        /// <summary>
        /// Имя исследования.
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        /// Описание исследования.
        /// </summary>
        public String Description { get; private set; }

        /// <summary>
        /// Функциональные группы, которые необходимо отобразить.
        /// </summary>
        public IList<fMriFunctionalGroup> FunctionalGroups { get; private set; }

        /// <summary>
        /// Результирующие анатомические области по функциональным группам.
        /// </summary>
        public IList<Tuple<FunctionalGroup, String>> Regions { get; private set; }

        /// <summary>
        /// Провайдер датасетов.
        /// </summary>
        public IActivationProvider ActivationProvider { get { return _activationProvider; } }

        /// <summary>
        /// Провайдер статистики.
        /// </summary>
        public IActivationStatisticProvider StatisticProvider { get { return _statisticProvider; } }

        /// <summary>
        /// Возвращает статистику активаций мозга.
        /// </summary>
        public IEnumerable<TestActivationStatistic> ActivationStatistics { get { return _statisticProvider.GetActivationStatistics( Name ).Where( x => Regions.Where( y => y.Item2 == x.Structure.Name ).FirstOrDefault() != null ); } }

        /// <summary>
        /// Возвращает датасеты активаций мозга.
        /// </summary>
        public IEnumerable<TestActivation> Activations { get { return _activationProvider.GetActivations( Name ).Where( x => Regions.Where( y => y.Item2 == x.Structure.Name ).FirstOrDefault() != null ); } }

        /// <summary>
        /// Локальный провайдер датасетов.
        /// </summary>
        private IActivationProvider _activationProvider;

        /// <summary>
        /// Локальный провайдер статистики.
        /// </summary>
        private IActivationStatisticProvider _statisticProvider;

    }
}
