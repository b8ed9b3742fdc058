// Client side of the Spinnaker stand-in, put into every rendered view. It keeps the view model the
// program sends (spinnaker.load / spinnaker.update), fills the elements bound to it, runs the
// script functions the view models call (spinnaker.invoke), and sends the page's calls and property
// sets to the program by setting the document title ("spinnaker:<n>:{json}").
// Bindings: data-bind="Path.Prop" (text, or value/checked of inputs; edits are sent back),
// data-visible="Path.Prop" (hidden while false or empty), data-click="Path.Method" with an optional
// data-arg (sent as the one argument). A page may define spinnakerUpdated(path) to draw the rest.
(function () {
    var sequence = 0;
    var model = {};

    function get(path) {
        var value = model;
        var names = path ? path.split('.') : [];
        for (var i = 0; i < names.length && value !== null && value !== undefined; i++) {
            value = value[names[i]];
        }
        return value;
    }

    function put(path, value) {
        if (!path) { model = value; return; }
        var names = path.split('.');
        var owner = model;
        for (var i = 0; i < names.length - 1; i++) {
            if (owner[names[i]] === null || typeof owner[names[i]] !== 'object') { owner[names[i]] = {}; }
            owner = owner[names[i]];
        }
        owner[names[names.length - 1]] = value;
    }

    function related(a, b) {
        return !a || !b || a === b || a.indexOf(b + '.') === 0 || b.indexOf(a + '.') === 0;
    }

    function refresh(path) {
        var bound = document.querySelectorAll('[data-bind]');
        for (var i = 0; i < bound.length; i++) {
            var el = bound[i], at = el.getAttribute('data-bind');
            if (!related(at, path)) { continue; }
            var value = get(at);
            if (el.type === 'checkbox') { el.checked = !!value; }
            else if ('value' in el && el.tagName !== 'BUTTON' && el.tagName !== 'LI') { el.value = value === null || value === undefined ? '' : value; }
            else { el.textContent = value === null || value === undefined ? '' : value; }
        }
        var shown = document.querySelectorAll('[data-visible]');
        for (var j = 0; j < shown.length; j++) {
            var at2 = shown[j].getAttribute('data-visible');
            if (related(at2, path)) { shown[j].style.display = get(at2) ? '' : 'none'; }
        }
        if (typeof window.spinnakerUpdated === 'function') { window.spinnakerUpdated(path || ''); }
    }

    function send(message) {
        sequence += 1;
        document.title = 'spinnaker:' + sequence + ':' + JSON.stringify(message);
    }

    window.spinnaker = {
        get: get,
        load: function (value) {
            model = value;
            refresh('');
            if (typeof window.handleSpinnakerReady === 'function') { window.handleSpinnakerReady(); }
        },
        update: function (path, value) { put(path, value); refresh(path); },
        invoke: function (name, args) {
            if (typeof window[name] === 'function') { window[name].apply(window, args); }
        },
        call: function (path) { send({ call: path, args: Array.prototype.slice.call(arguments, 1) }); },
        set: function (path, value) { put(path, value); send({ set: path, value: value }); }
    };

    document.addEventListener('change', function (e) {
        var at = e.target.getAttribute && e.target.getAttribute('data-bind');
        if (at) { window.spinnaker.set(at, e.target.type === 'checkbox' ? e.target.checked : e.target.value); }
    });
    document.addEventListener('click', function (e) {
        var el = e.target;
        while (el && !(el.getAttribute && el.getAttribute('data-click'))) { el = el.parentNode; }
        if (!el) { return; }
        var arg = el.getAttribute('data-arg');
        if (arg === null) { window.spinnaker.call(el.getAttribute('data-click')); }
        else { window.spinnaker.call(el.getAttribute('data-click'), arg); }
    });
})();
