/*
 * Exposes nine orientation and device slots of type T as overrides of the base class's properties.
 * Each getter reads through GetPropertyValue and each setter writes through SetValue on the object
 * that GetProperty returns, both keyed by the same Which member.
 */
namespace UXDivers.Grial
{
    public abstract class OnOrientationExtension<T> : OnOrientationBaseExtension<T>
    {
        /// <summary>
        /// The getter and setter use the same Which member, so a value set here is read back from
        /// the same slot; every property below follows this pattern with its own member.
        /// </summary>
        public override T Portrait
        {
            get => GetPropertyValue(Which.Portrait);
            set => SetValue(GetProperty(Which.Portrait), value);
        }

        public override T Landscape
        {
            get => GetPropertyValue(Which.Landscape);
            set => SetValue(GetProperty(Which.Landscape), value);
        }

        /// <summary>
        /// Phone, tablet and desktop variants each have their own slot, separate from the plain
        /// Portrait and Landscape ones.
        /// </summary>
        public override T PortraitPhone
        {
            get => GetPropertyValue(Which.PortraitPhone);
            set => SetValue(GetProperty(Which.PortraitPhone), value);
        }

        public override T PortraitTablet
        {
            get => GetPropertyValue(Which.PortraitTablet);
            set => SetValue(GetProperty(Which.PortraitTablet), value);
        }

        public override T PortraitDesktop
        {
            get => GetPropertyValue(Which.PortraitDesktop);
            set => SetValue(GetProperty(Which.PortraitDesktop), value);
        }

        public override T LandscapePhone
        {
            get => GetPropertyValue(Which.LandscapePhone);
            set => SetValue(GetProperty(Which.LandscapePhone), value);
        }

        public override T LandscapeTablet
        {
            get => GetPropertyValue(Which.LandscapeTablet);
            set => SetValue(GetProperty(Which.LandscapeTablet), value);
        }

        public override T LandscapeDesktop
        {
            get => GetPropertyValue(Which.LandscapeDesktop);
            set => SetValue(GetProperty(Which.LandscapeDesktop), value);
        }

        /// <summary>
        /// This class only stores and reads the slots; it never chooses among them.
        /// </summary>
        public override T Default
        {
            get => GetPropertyValue(Which.Default);
            set => SetValue(GetProperty(Which.Default), value);
        }
    }
}
